/*
 * Runs one update step of the game screen. _update refreshes the view size and per-call counters,
 * then updates effects, map offsets and any cursor glide. It then branches on state_. In state_ 0
 * it fires events, advances the clock, steps the port cycle kept in apdat_.save_.ints[45], and
 * updates every human and building. States 1, 2, 3, 4, 7 and 8 handle build, range, removal,
 * relocation and room-choice input, and state_ 6 picks a deck before restoring beforeDeckState_.
 * Player input is read only when frameCount is 0, and the method returns false on early exits such
 * as a fired event or another form on top.
 */
namespace form
{
    public partial class GameForm : MyFormBase
    {
        //------------------------------------------------------------------------------
        private bool _update(int frameCount)
        {
            // VIEW_W and VIEW_H are recomputed on every call, so they follow the current view
            // size; VIEW_H is the game height minus VIEW_Y.
            VIEW_W = view_.GetGameWidth();
            VIEW_H = view_.GetGameHeight() - VIEW_Y;

            // errLine_ is overwritten with a new checkpoint value at each stage of this method and
            // nothing here reads it, so its last value marks how far the current call got.
            errLine_ = 1;
            // The script argument slots on apdat_ are reset to -1 or null at the start of every
            // call, so scripts started later in this call see no values left from earlier ones.
            apdat_.scriptArgCharacter_ = -1;
            apdat_.scriptArgMapChip_ = null;
            apdat_.scriptArgVisitMoney_ = -1;
            apdat_.scriptArgVisitSatisfaction_ = -1;
            // The main BGM is requested on every call rather than once, so it is reasserted each
            // update.
            apdat_.PlayBgm(apdat_.GetMainBGM());
            errLine_ = 2;
            // A pending dialog_ makes every call with frameCount above 0 return true at once. On
            // the frameCount 0 pass its id is read and dialog_ is cleared in the finally block, so
            // it is dropped exactly once even if the read throws, and the update then carries on.
            if ((dialog_ != null))
            {
                if ((0 < frameCount))
                {
                    return true;
                }
                try
                {
                    int dialogId = dialog_.dialogId_;
                }
                finally
                {
                    dialog_ = null;
                }
            }
            errLine_ = 3;
            // frame_ wraps to 0 instead of overflowing: at Int32.MaxValue - 1 the next value is
            // MaxValue % MaxValue = 0, so it stays non-negative.
            frame_ = (frame_ + 1) % System.Int32.MaxValue;
            int delayMinute = 10;
            // save_.ints[38] cycles in steps of 10 within 0..299; from 295 it becomes 305 % 300 =
            // 5.
            apdat_.save_.ints[38] = (apdat_.save_.ints[38] + delayMinute) % 300;
            // hour is GetTime() divided by 3600, so GetTime() is treated as seconds; hour is
            // recomputed after ProgressTime further down.
            int hour = apdat_.GetTime() / 3600;
            errLine_ = 4;
            // save_.ints[53] is -1 when idle, otherwise it counts up once per call and falls back
            // to -1 on reaching 80, e.g. 78, 79, then 80 becomes -1.
            if (apdat_.save_.ints[53] != -1)
            {
                apdat_.save_.ints[53]++;
                if (80 <= apdat_.save_.ints[53])
                {
                    apdat_.save_.ints[53] = -1;
                }
            }
            errLine_ = 5;
            // On extra passes (frameCount above 0) nothing more runs while another form is on top
            // of formMan_, although the counters above have already moved.
            if (0 < frameCount && formMan_.GetTopForm() != this)
            {
                return false;
            }
            // Until the DLGID_TESTLIMIT event has run, it is started with save_.strs[0] and the
            // names of the first two cruisePlan_ countries joined by tabs, and the call ends
            // there. cruisePlan_ must hold at least two entries at this point.
            if (!apdat_.CheckAlreadyEvent(DLGID_TESTLIMIT)) {
                apdat_.ExecEvent(DLGID_TESTLIMIT, apdat_.save_.strs[0] + "\t" + apdat_.countryData_[apdat_.cruisePlan_[0]].name_ + "\t" + apdat_.countryData_[apdat_.cruisePlan_[1]].name_, null);
                return false;
            }
            // ｴﾌｪｸﾄの更新
            try
            {
                // Exceptions from UpdateEffect are swallowed so the rest of the update still runs.
                apdat_.UpdateEffect();
            }
            catch (System.Exception)
            {
            }
            // ﾏｯﾌﾟ上のｵﾌﾞｼﾞｪｸﾄ(人物、ﾊﾟﾍﾟﾙ)ｵﾌｾｯﾄ補正
            try
            {
                // Null maps are skipped because maps_[1] is disposed and set to null when the port
                // cycle returns to state 0. An exception stops the loop for the remaining maps but
                // is swallowed.
                for (int i = 0; i < apdat_.maps_.Length; i++)
                {
                    game.Map map = apdat_.maps_[i];
                    if ((map != null))
                    {
                        map.UpdateOffset();
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // While state_ is 5 or isBuildTrack_ is set, the cursor glides to a target over six
            // calls: catchFrame_ runs 0 to 5 through Graph.Easing from catchStartCursorX_/Y_ to
            // the target, cursorHideWait_ is held at 40, and when catchFrame_ reaches 6 state 5
            // returns to 0 or isBuildTrack_ is cleared.
            if (state_ == 5 || isBuildTrack_)
            {
                // 人or建物にﾌｫｰｶｽを当てる演出なら
                int catchedX;
                int catchedY;
                // A human target is aimed 10 above the top of the sprite (drawY_ minus GetHeight()
                // minus 10) and shifted by its map's GetOffset(). Otherwise catchMapChip_ must be
                // set, and its draw position is shifted by BOTTOM_INFO_BAR and MINI_SIZE_W.
                if ((catchHuman_ != null))
                {
                    catchedX = catchHuman_.drawX_;
                    catchedY = catchHuman_.drawY_ - catchHuman_.GetHeight() - 10;
                    int[] d = catchHuman_.map_.GetOffset();
                    catchedX = catchedX + d[0];
                    catchedY = catchedY + d[1];
                }
                else
                {
                    catchedX = catchMapChip_.drawX_ + BOTTOM_INFO_BAR;
                    catchedY = catchMapChip_.drawY_ + MINI_SIZE_W;
                }
                catchedX = bririlin.unity.graph.Graph.Easing(catchStartCursorX_, catchedX, 5, catchFrame_);
                catchedY = bririlin.unity.graph.Graph.Easing(catchStartCursorY_, catchedY, 5, catchFrame_);
                SetCursor(catchedX, catchedY);
                cursorHideWait_ = 40;
                if ((++catchFrame_ >= 6))
                {
                    if (state_ == 5)
                    {
                        ChangeState(0);
                    }
                    else
                    {
                        isBuildTrack_ = false;
                    }
                }
            }
            // While isBuildTrack_ is still set, the call ends here, so no time passes and nothing
            // moves during that glide.
            if (isBuildTrack_)
            {
                return true;
            }
            // State 6 is a deck picker, run only on the frameCount 0 pass. The first
            // GetDummyDeckNum() decks are excluded, so save_.ints[37] cycles over the dSize real
            // decks only, and adding dSize before % keeps the result non-negative.
            if (state_ == 6 && frameCount == 0)
            {
                bool cursorMoved = MoveCursor(false);
                int beforeDeck = apdat_.save_.ints[37];
                int dSize = apdat_.maps_[0].deck_.Length - apdat_.maps_[0].GetDummyDeckNum();
                if (canvas_.CheckKeyRepeat(1 << 17))
                {
                    // Next deck, wrapping: with 2 dummy decks and 7 decks (dSize 5), deck 6
                    // becomes 2 + (6 - 2 + 1) % 5 = 2.
                    apdat_.save_.ints[37] = apdat_.maps_[0].GetDummyDeckNum() + (apdat_.save_.ints[37] - apdat_.maps_[0].GetDummyDeckNum() + 1) % dSize;
                }
                else if (canvas_.CheckKeyRepeat(1 << 19))
                {
                    // Previous deck, wrapping: with the same 2 dummies and dSize 5, deck 2 becomes
                    // 2 + (2 - 2 - 1 + 5) % 5 = 6.
                    apdat_.save_.ints[37] = apdat_.maps_[0].GetDummyDeckNum() + (apdat_.save_.ints[37] - apdat_.maps_[0].GetDummyDeckNum() - 1 + dSize) % dSize;
                }
                else if (canvas_.CheckKeyPulse(1 << 20) || canvas_.CheckKeyRepeat(1 << 16) || canvas_.CheckKeyRepeat(1 << 18) || apdat_.IsPushSoftLabel(3))
                {
                    // Confirming returns to the mode saved in beforeDeckState_. Modes 1, 3 and 4
                    // are re-entered through BuildMode, DestructMode and ReplaceMode so their
                    // setup reruns for the new deck. Mode 7 reopens room guiding for guideHuman_,
                    // or for inviteInvest_ when guideHuman_ is null. Any other value goes through
                    // ChangeState.
                    canvas_.DecideKeyState();
                    if ((beforeDeckState_ == 1))
                    {
                        // 建築
                        BuildMode(buildNo_);
                    }
                    else if ((beforeDeckState_ == 3))
                    {
                        // 撤去
                        DestructMode();
                    }
                    else if ((beforeDeckState_ == 4))
                    {
                        // ﾘﾆｭｰｱﾙ
                        if ((replaceFromDeck_ != -1))
                        {
                            // Mode 4 resumes with the chip already chosen as the move source,
                            // looked up through replaceFromDeck_, replaceFromY_ and replaceFromX_,
                            // or with null when no source was chosen (replaceFromDeck_ is -1).
                            ReplaceMode(apdat_.maps_[0].deck_[replaceFromDeck_].mapchips_[replaceFromY_][replaceFromX_]);
                        }
                        else
                        {
                            ReplaceMode(null);
                        }
                    }
                    else if ((beforeDeckState_ == 7))
                    {
                        // For mode 7, state_ is assigned directly rather than through ChangeState,
                        // and the DLGID_TESTLIMIT popups are removed before GuideRoomMode reopens
                        // the guide.
                        state_ = 7;
                        apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                        if ((guideHuman_ == null))
                        {
                            GuideRoomMode(inviteInvest_, true);
                        }
                        else
                        {
                            GuideRoomMode(guideHuman_, true);
                        }
                    }
                    else
                    {
                        ChangeState(beforeDeckState_);
                    }
                }
                // When the deck changed and the picker was opened from a mode other than 0, the
                // cursor Y in save_.ints[5] moves 30 against the change. For example, going from
                // deck 3 to deck 4 gives diff 1 and lowers Y by 30.
                if ((apdat_.save_.ints[37] != beforeDeck))
                {
                    ChangeDeck(apdat_.save_.ints[37]);
                    int diff = apdat_.save_.ints[37] - beforeDeck;
                    if ((beforeDeckState_ != 0))
                    {
                        SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5] - diff * 30);
                    }
                }
            }
            // Only in state_ 0 does time pass, do events fire, and are humans and buildings
            // updated. The other modes below only handle input, so the simulation holds still
            // while they are active.
            if (state_ == 0)
            {
                errLine_ = 10;
                // Event 142 fires once, as soon as any item in itemData_ has stock above 0 and
                // passes Check(16); the loop stops at the first match.
                if (!apdat_.CheckAlreadyEvent(142))
                {
                    for (int i = 0; i < apdat_.itemData_.Length; i++)
                    {
                        if (apdat_.itemData_[i].stock_ > 0 && apdat_.itemData_[i].Check(16))
                        {
                            apdat_.ExecEvent(142, null, null);
                            break;
                        }
                    }
                }
                // ｲﾍﾞﾝﾄ起動(追加資金の要素を起動)
                if (!apdat_.CheckAlreadyEvent(113))
                {
                    // Until event 113 has run, save_.ints[20] counts the calls during which
                    // save_.lngs[0] is below 50000, capped at DLGID_TESTLIMIT. Reaching the cap
                    // fires event 113 and posts a popup naming YEN(150000). A single call with
                    // 50000 or more resets the count to 0, so the low stretch must be unbroken.
                    if ((apdat_.save_.lngs[0] < 50000L))
                    {
                        apdat_.save_.ints[20] = main.AppData.ClampMax(apdat_.save_.ints[20] + 1, DLGID_TESTLIMIT);
                        if ((DLGID_TESTLIMIT <= apdat_.save_.ints[20]))
                        {
                            apdat_.ExecEvent(113, null, null);
                            apdat_.AddPopupMessage(0, LT("臨時収入 <co=000080><0></co>を入手しました", YEN(150000L)));
                        }
                    }
                    else
                    {
                        apdat_.save_.ints[20] = 0;
                    }
                }
                // ｲﾍﾞﾝﾄ起動(期限つきｲﾍﾞﾝﾄ発生)
                for (int i = 0; i < apdat_.updateEventData_.Length; i++)
                {
                    // updateEventData_ is scanned in order. The first entry not yet run whose
                    // termsScript_ passes CheckTermScript is started and the call returns false,
                    // so at most one of these events starts per call.
                    if (apdat_.CheckAlreadyEvent(apdat_.updateEventData_[i].id_))
                    {
                        continue;
                    }
                    if (apdat_.CheckTermScript(apdat_.updateEventData_[i].termsScript_))
                    {
                        apdat_.ExecEvent(apdat_.updateEventData_[i].id_, null, null);
                        return false;
                    }
                }
                // ﾀﾞｲｱﾛｸﾞ表示
                Script();
                errLine_ = MINI_SIZE_W;
                // The update stops here while script_ still holds entries, or when Script() has
                // moved state_ away from 0 and 6, so the rest of the simulation waits for the
                // dialog.
                if (0 < script_.Size() || (state_ != 0 && state_ != 6))
                {
                    return true;
                }
                errLine_ = 12;
                // ﾎﾟｯﾌﾟｱｯﾌﾟﾒｯｾｰｼﾞ+ｽｸﾘﾌﾟﾄ表示
                if (apdat_.popupMessages_.Size() == 0 && apdat_.popupScriptBuffer_.Size() > 0)
                {
                    // Buffered popup scripts run one per call and only while no popup message is
                    // showing. Each entry is an object[] of the script (int[]), a JInteger popup
                    // type and a text. With empty text the script runs with true as the second
                    // argument; otherwise it runs with false and the text is queued as a popup.
                    object[] buf = (object[])apdat_.popupScriptBuffer_.FirstElement();
                    apdat_.popupScriptBuffer_.RemoveElementAt(0);
                    string text = (string)buf[2];
                    apdat_.ExecuteScript((int[])buf[0], java.lang.StringEx.Length(text) == 0, null, null);
                    if (java.lang.StringEx.Length(text) > 0)
                    {
                        apdat_.AddPopupMessage(((java.lang.JInteger)buf[1]).IntValue(), (string)buf[2]);
                    }
                }
                // ﾃﾞﾚｲﾅﾍﾞﾝﾄ更新
                int size = apdat_.delayEvents_.Size();
                // An event with hour_ set waits until the current hour equals it, then hour_
                // becomes -1 and its wait_ countdown starts in that same call. When wait_ reaches
                // 0 the event is removed, save_.ints[8] is set to its rideChara_, and its delay
                // script runs with the stored args and line.
                for (int i = 0; i < size; i++)
                {
                    game.DelayEvent delay = (game.DelayEvent)apdat_.delayEvents_.ElementAt(i);
                    // 予定時刻経過ﾁｪｯｸ
                    if (delay.hour_ != -1)
                    {
                        if (hour == delay.hour_)
                        {
                            delay.hour_ = -1;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    delay.wait_--;
                    if (delay.wait_ <= 0)
                    {
                        // Removing index i shifts later entries down, so i and size are both
                        // reduced; the next pass then reads the element that moved into slot i,
                        // and the loop does not run past the shortened list.
                        apdat_.delayEvents_.RemoveElementAt(i);
                        i--;
                        size--;
                        apdat_.save_.ints[8] = delay.rideChara_;
                        apdat_.ExecuteScript(apdat_.GetDelayScript(delay.delayId_), true, delay.args_, delay.argi_, delay.line_);
                    }
                }
                errLine_ = 13;
                // save_.ints[76] counts down once per call and stops at 0.
                if (0 < apdat_.save_.ints[76])
                {
                    apdat_.save_.ints[76]--;
                }
                if ((frameCount == 0))
                {
                    // seb[0] and seb[1] step only on the frameCount 0 pass. When
                    // Config.DEBUG_MONEYUP is on, each repeat of key 1<<11 adds 100000 to
                    // save_.lngs[0].
                    apdat_.resCom_.seb[0].Frame();
                    apdat_.resCom_.seb[1].Frame();
                    if (bririlin.common.cfg.Config.DEBUG_MONEYUP && canvas_.CheckKeyRepeat(1 << 11))
                    {
                        apdat_.save_.lngs[0] += 100000L;
                    }
                }
                // time is the amount passed to ProgressTime, DLGID_TESTLIMIT by default. It
                // becomes 0 in port states 2 to 5 when save_.ints[55] is set, the current port is
                // the start port and GetTime() is past 28800, and also in port states 7 and 8.
                // Later checks add time to GetTime() or save_.ints[3] to see whether this call
                // will reach the 1440 * 60 mark.
                int time = DLGID_TESTLIMIT;
                int state = apdat_.save_.ints[45];
                if (((state == 3 || state == 4 || state == 5 || state == 2) && (apdat_.save_.ints[55] != -1 && apdat_.GetStartPort() == apdat_.save_.ints[42]) && 28800 < apdat_.GetTime() || (state == 7 || state == 8)))
                {
                    time = 0;
                    // This runs on every call while time is frozen, except in port state 8. Every
                    // maps_[0].humans_[1] human gets flag 1<<7, and those in state 5 get
                    // wakeupTime_ set to now. All of maps_[1].humans_[0] are removed. Each
                    // maps_[1].humans_[1] human that is not in state 14 and not flagged 1<<2 has
                    // its queue, script and target cleared, faces dir 3, and switches to state 14.
                    if ((state != 8))
                    {
                        for (int i = 0; i < apdat_.maps_[0].humans_[1].Size(); i++)
                        {
                            game.Human o = (game.Human)apdat_.maps_[0].humans_[1].ElementAt(i);
                            if ((o.state_ == 5))
                            {
                                o.wakeupTime_ = apdat_.GetTime();
                            }
                            o.flag_ |= 1 << 7;
                        }
                        // The humans are copied into removeHumans first, so RemoveHuman is not
                        // called while humans_[0] is being walked by index.
                        java.util.Vector removeHumans = new java.util.Vector();
                        for (int i = 0; i < apdat_.maps_[1].humans_[0].Size(); i++)
                        {
                            game.Human o = (game.Human)apdat_.maps_[1].humans_[0].ElementAt(i);
                            removeHumans.AddElement(o);
                        }
                        for (int i = 0; i < removeHumans.Size(); i++)
                        {
                            apdat_.RemoveHuman((game.Human)removeHumans.ElementAt(i));
                        }
                        for (int i = 0; i < apdat_.maps_[1].humans_[1].Size(); i++)
                        {
                            game.Human o = (game.Human)apdat_.maps_[1].humans_[1].ElementAt(i);
                            if (o.state_ == 14 || o.Check(1 << 2))
                            {
                                continue;
                            }
                            o.ClearQueue();
                            o.ClearScript();
                            o.ClearTarget();
                            o.dir_ = 3;
                            o.ChangeState(14);
                        }
                    }
                }
                if ((state == 3 || state == 4))
                {
                    {
                        // In port states 3 and 4, the call whose time would carry GetTime() from
                        // below 1440 * 60 to at or past it clears humans in one sweep. In maps_[1]
                        // it takes humans_[1] with a home_ or on a gangway, and all of humans_[0]
                        // and humans_[2]. In maps_[0] it takes humans_[1] flagged 1<<7 or on a
                        // gangway, and humans_[0] on a gangway. Each removal swallows its own
                        // exception.
                        if (apdat_.GetTime() < 1440 * 60 && 1440 * 60 <= apdat_.GetTime() + time)
                        {
                            game.Map map0 = apdat_.maps_[0];
                            game.Map map1 = apdat_.maps_[1];
                            java.util.Vector remove = new java.util.Vector();
                            for (int i = 0; i < map1.humans_[1].Size(); i++)
                            {
                                game.Human o = (game.Human)map1.humans_[1].ElementAt(i);
                                if ((o.home_ != null) || o.CheckOnGangway())
                                {
                                    remove.AddElement(o);
                                }
                            }
                            for (int i = 0; i < map0.humans_[1].Size(); i++)
                            {
                                game.Human o = (game.Human)map0.humans_[1].ElementAt(i);
                                if (o.Check(1 << 7) || o.CheckOnGangway())
                                {
                                    remove.AddElement(o);
                                }
                            }
                            for (int i = 0; i < map1.humans_[0].Size(); i++)
                            {
                                game.Human o = (game.Human)map1.humans_[0].ElementAt(i);
                                remove.AddElement(o);
                            }
                            for (int i = 0; i < map0.humans_[0].Size(); i++)
                            {
                                game.Human o = (game.Human)map0.humans_[0].ElementAt(i);
                                if (o.CheckOnGangway())
                                {
                                    remove.AddElement(o);
                                }
                            }
                            for (int i = 0; i < map1.humans_[2].Size(); i++)
                            {
                                game.Human o = (game.Human)map1.humans_[2].ElementAt(i);
                                remove.AddElement(o);
                            }
                            for (int i = 0; i < remove.Size(); i++)
                            {
                                try
                                {
                                    apdat_.RemoveHuman((game.Human)remove.ElementAt(i));
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                        }
                    }
                }
                // The clock is sampled before ProgressTime as save_.ints[3], GetTime(), and its
                // hour and minute. The checks below use this to detect thresholds crossed during
                // this call: prevHour2 < 10 && 10 <= hour is true only on the call that passes 10
                // o'clock.
                int prevTime = apdat_.save_.ints[3];
                int time0 = apdat_.GetTime();
                int prevHour2 = time0 / 3600;
                int prevMinute = time0 / 60;
                ProgressTime(time, frameCount);
                int time2 = apdat_.GetTime();
                int currMinute = time2 / 60;
                hour = time2 / 3600;
                // Each humans_[1] human on every non-null map has all its visitWait_ entries
                // reduced by the minutes that passed. For example, going from 599 to 600 seconds
                // moves minute 9 to 10 and subtracts 1; the values are not clamped at 0.
                if (prevMinute < currMinute)
                {
                    int passMinute = currMinute - prevMinute;
                    for (int m = 0; m < apdat_.maps_.Length; m++)
                    {
                        if ((apdat_.maps_[m] == null))
                        {
                            continue;
                        }
                        java.util.Vector hv = apdat_.maps_[m].humans_[1];
                        for (int i = 0; i < hv.Size(); i++)
                        {
                            game.Human o = (game.Human)hv.ElementAt(i);
                            for (int j = 0; j < o.visitWait_.Length; j++)
                            {
                                o.visitWait_[j] -= passMinute;
                            }
                        }
                    }
                }
                // Under Config.TRIAL_VERSION, with y, m and d taken from save_.ints[0..2], the
                // limit is reached when y is above 1, when y is 1 and m above 2, or on y 1, m 2, d
                // 3 once this call's time reaches 1440 * 60. Four talk forms are then pushed, and
                // the last is kept in dialog_ with id DLGID_TESTLIMIT, so the dialog_ check at the
                // top clears it on a later call.
                if ((bririlin.common.cfg.Config.TRIAL_VERSION))
                {
                    int y = apdat_.save_.ints[0];
                    int m = apdat_.save_.ints[1];
                    int d = apdat_.save_.ints[2];
                    int dayTime = apdat_.save_.ints[3];
                    if ((1 < y) || (y == 1 && 2 < m) || (y == 1 && m == 2 && d == 3 && 1440 * 60 <= dayTime + time))
                    {
                        SubForm popup = SubForm.MakeTalkForm(0, "おつかれさまでした。\n" + "ここでLite版は終了となります", null);
                        Push(popup);
                        popup = SubForm.MakeTalkForm(0, "なお製品版では年数制限なく心ゆくまでゲームが遊べ、さらに豪華なクルーズが楽しめます。", null);
                        Push(popup);
                        popup = SubForm.MakeTalkForm(0, "このあと正式版のサイトにアクセスすることが出来ます。", null);
                        Push(popup);
                        dialog_ = SubForm.MakeTalkForm(0, "それではまた会いましょう。", null);
                        dialog_.dialogId_ = DLGID_TESTLIMIT;
                        return Push(dialog_);
                    }
                }
                // The port state is read again so the code below works on save_.ints[45] as it
                // stands after ProgressTime.
                state = apdat_.save_.ints[45];
                // 客ﾘｽﾄ更新
                if ((apdat_.maps_[1] != null))
                {
                    if (state == 2 || state == 3)
                    {
                        game.Map map = apdat_.maps_[1];
                        // Each customerTask_ entry is an int[] of character index, customerType_
                        // and countdown. The list is walked backwards so RemoveElementAt(i) skips
                        // nothing. Each call lowers the countdown; at 0 a human is spawned in
                        // maps_[1] at a random building from modelTable_[139], flagged 1<<8,
                        // facing dir 3, and queued to walk next to the gangway returned by
                        // GetGangway(137, 1). The task is then dropped.
                        for (int i = apdat_.customerTask_.Size() - 1; i >= 0; i--)
                        {
                            int[] task = (int[])apdat_.customerTask_.ElementAt(i);
                            if ((task[2] -= 1) > 0)
                            {
                                continue;
                            }
                            game.MapChip dest = null;
                            java.util.Vector dests = map.modelTable_[139];
                            // modelTable_[139] must be non-empty here, since Random picks an index
                            // from its size.
                            game.Building b = (game.Building)dests.ElementAt(main.AppData.Random(dests.Size()));
                            data.Character c = apdat_.characters_[task[0]];
                            game.Human a = apdat_.CreateHuman(map, 1, c.id_);
                            a.customerType_ = task[1];
                            game.MapChip chip = b.mapchip_;
                            game.Building g = map.GetGangway(137, 1);
                            game.MapChip gc = g.mapchip_;
                            a.SetPosition(chip.GetCenter()[0], chip.GetCenter()[1], 3);
                            a.deck_ = chip.deck_;
                            a.flag_ = a.flag_ | (1 << 8);
                            a.dir_ = 3;
                            a.ChangeState(0);
                            a.SetQueue(5, gc.xi_ + 1, gc.yi_ - 1, 0);
                            apdat_.customerTask_.RemoveElementAt(i);
                        }
                    }
                }
                // 10時更新
                if ((prevHour2 < 10 && 10 <= hour))
                {
                    // On the call that passes 10 o'clock, each investment in state 2 whose
                    // developTime_ is within one of developTimeMax_ and whose type_ is 1 gets a
                    // scripted arrival in maps_[1]. A carrier human is built from CreateHuman(map,
                    // 2, 9), carries the invited visitor as its only follower, and the investment
                    // moves to state 4 so it does not repeat. The first elements of
                    // modelTable_[144], [145] and [146] must exist.
                    for (int i = 0; i < apdat_.investData_.Length; i++)
                    {
                        data.InvestData inv = apdat_.investData_[i];
                        if ((inv.state_ == 2) && (inv.developTimeMax_ - 1 <= inv.developTime_))
                        {
                            if ((inv.type_ == 1))
                            {
                                game.Map map = apdat_.maps_[1];
                                game.Building door0 = (game.Building)map.modelTable_[144].FirstElement();
                                game.Building door1 = (game.Building)map.modelTable_[145].FirstElement();
                                game.Building placeB = (game.Building)map.modelTable_[146].FirstElement();
                                int[] center = apdat_.GetCellCenter(placeB.mapchip_.xi_ - 5, door0.mapchip_.yi_);
                                // The carrier is flagged 1<<9, sits on deck 7, and starts five
                                // cells left of placeB on door0's row. Its commands run in order:
                                // walk to placeB -3, +8; wait; state 15; wait; ascend to door0's
                                // deck + 3; rope 90; drop passengers; rope 0; walk to door1's row
                                // + 10; remove itself.
                                game.Human human = apdat_.CreateHuman(map, 2, 9);
                                human.flag_ |= 1 << 9;
                                human.deck_ = 7;
                                human.SetPosition(center[0], center[1], 2);
                                human.ChangeState(0);
                                human.inviteInvest_ = inv.id_;
                                center = apdat_.GetCellCenter(placeB.mapchip_.xi_ - 3, placeB.mapchip_.yi_ + 8);
                                human.AddCommandMove(center[0], center[1]);
                                human.AddCommandWait(5, false);
                                human.AddCommandState(15);
                                human.AddCommandWait(15, false);
                                human.AddCommandAscendDescent(door0.mapchip_.deck_ + 3);
                                human.AddCommandWait(20, false);
                                human.AddCommandRope(90, 9);
                                human.AddCommandWait(20, false);
                                human.AddCommandDumpPassenger(0);
                                human.AddCommandWait(40, false);
                                human.AddCommandRope(0, 9);
                                human.AddCommandWait(20, false);
                                center = apdat_.GetCellCenter(placeB.mapchip_.xi_ - 5, door1.mapchip_.yi_ + 10);
                                human.AddCommandMove(center[0], center[1]);
                                human.AddCommandRemove();
                                // 招待客の出現
                                data.Character chara = apdat_.characters_[inv.inviteChara_];
                                // The invited character leaves state 0 if it is still there. Its
                                // human rides the carrier (vehicle_ set, same deck, flagged 1<<8,
                                // state 10) and is the carrier's only entry in followers_.
                                if ((chara.state_ == 0))
                                {
                                    chara.ChangeState(1);
                                }
                                game.Human visitor = apdat_.CreateHuman(map, 1, chara.id_);
                                visitor.customerType_ = 0;
                                visitor.inviteInvest_ = inv.id_;
                                visitor.vehicle_ = human;
                                visitor.deck_ = human.deck_;
                                visitor.flag_ = visitor.flag_ | (1 << 8);
                                visitor.ChangeState(10);
                                human.followers_ = new java.util.Vector();
                                human.followers_.AddElement(visitor);
                                apdat_.AddPopupMessage(0, LT("<co=000080><0></co>さんが向かっています", chara.name_));
                                inv.ChangeState(4);
                            }
                        }
                    }
                }
                errLine_ = 14;
                // This fires once. When save_.ints[13] is 0 and save_.ints[0..2] are 15, 2 and 3
                // with this call's time reaching 1440 * 60, the flag is set,
                // sysSave_.ints[MINI_SIZE_W] is set to 1 and saved, event 102 runs with
                // save_.strs[0] and 15, and SubForm(MINI_SIZE_W) is pushed.
                if ((apdat_.save_.ints[13] == 0) && (apdat_.save_.ints[0] == 15 && apdat_.save_.ints[1] == 2 && apdat_.save_.ints[2] == 3 && 1440 * 60 <= apdat_.save_.ints[3] + time))
                {
                    apdat_.save_.ints[13] = 1;
                    apdat_.sysSave_.ints[MINI_SIZE_W] = 1;
                    apdat_.SaveSystem();
                    apdat_.ExecEvent(102, apdat_.save_.strs[0] + "\t" + 15, null);
                    return Push(new SubForm(MINI_SIZE_W));
                }
                // 親善会の処理
                if ((apdat_.save_.ints[62] > 0))
                {
                    // The whole pending amount in save_.ints[62] moves into the remainder
                    // save_.ints[63]. Whole multiples of DLGID_TESTLIMIT go into the current
                    // port's excursionGauge_, capped at excursionGaugeMax_, and the rest stays in
                    // ints[63]. Writing D for DLGID_TESTLIMIT, a remainder of D - 1 plus 3 adds
                    // one gauge step and leaves 2.
                    data.CountryData c = apdat_.countryData_[apdat_.save_.ints[42]];
                    int inc = apdat_.save_.ints[62];
                    apdat_.save_.ints[63] += inc;
                    int perGauge = apdat_.save_.ints[63] / DLGID_TESTLIMIT;
                    apdat_.save_.ints[63] = apdat_.save_.ints[63] % DLGID_TESTLIMIT;
                    c.excursionGauge_ = main.AppData.ClampMax(c.excursionGauge_ + perGauge, c.excursionGaugeMax_);
                    apdat_.save_.ints[62] -= inc;
                    // per is the gauge expressed out of DLGID_TESTLIMIT of its maximum, so
                    // excursionGaugeMax_ must be non-zero. When per reaches the next event's
                    // occur_, that event's count_ rises and excursionNextEvent_ advances, becoming
                    // -1 after the last table entry. At most one event advances per call.
                    int per = c.excursionGauge_ * DLGID_TESTLIMIT / c.excursionGaugeMax_;
                    if ((c.excursionNextEvent_ != -1))
                    {
                        data.ExcursionEventData e = apdat_.excursionEventData_[c.excursionEventTable_[c.excursionNextEvent_]];
                        if ((e.occur_ <= per))
                        {
                            e.count_++;
                            c.excursionNextEvent_++;
                            if ((c.excursionNextEvent_ >= c.excursionEventTable_.Length))
                            {
                                c.excursionNextEvent_ = -1;
                            }
                        }
                    }
                }
                errLine_ = 15;
                // 拾得物の起動
                bool createFindItem = false;
                createFindItem = false;
                // Found items get up to three chances in priority order, each tried only if the
                // earlier ones created nothing. Crossing 47700 seconds in this call uses kind 2.
                // Crossing 43200 in save_.ints[3] while CheckNightTime() is false uses kind 1.
                // Otherwise, outside night, save_.ints[7] counts down, and at 0 with no popup
                // showing kind 0 is tried, resetting the counter to 60 on success or 20 on
                // failure.
                if ((time0 < 47700 && 47700 <= time2))
                {
                    createFindItem = apdat_.UpdateFindItems(2, true, true);
                }
                // 12時
                if ((!createFindItem && !apdat_.CheckNightTime() && prevTime < 43200 && 43200 <= apdat_.save_.ints[3]))
                {
                    createFindItem = apdat_.UpdateFindItems(1, true, true);
                }
                // たまに
                if ((!createFindItem && !apdat_.CheckNightTime()))
                {
                    apdat_.save_.ints[7]--;
                    if ((apdat_.save_.ints[7] <= 0 && apdat_.popupMessages_.Size() == 0))
                    {
                        createFindItem = apdat_.UpdateFindItems(0, true, true);
                        if ((createFindItem))
                        {
                            apdat_.save_.ints[7] = 60;
                        }
                        else
                        {
                            apdat_.save_.ints[7] = 20;
                        }
                    }
                }
                errLine_ = 16;
                errLine_ = 17;
                errLine_ = 18;
                // 乗船
                int boarding = 0;
                state = apdat_.save_.ints[45];
                errLine_ = DLGID_TESTLIMIT;
                // 8時(渡航客)
                if ((prevHour2 < 8 && 8 <= hour))
                {
                    // On the 8 o'clock crossing, save_.ints[75] is recounted. Each
                    // maps_[0].humans_[1] human with lodgingDays_ above 0 that is neither an
                    // invite guest nor a character flagged 1<<8 gets flag 1<<7 when customerType_
                    // is 1, or when it is 0 at the start port. Every such human carrying 1<<7,
                    // including one flagged earlier, is counted.
                    game.Map map = apdat_.maps_[0];
                    apdat_.save_.ints[75] = 0;
                    for (int i = 0; i < map.humans_[1].Size(); i++)
                    {
                        game.Human o = (game.Human)map.humans_[1].ElementAt(i);
                        if ((o.lodgingDays_ <= 0))
                        {
                            continue;
                        }
                        if (o.inviteInvest_ != -1 || o.GetCharacter().Check(1 << 8))
                        {
                            continue;
                        }
                        if ((o.customerType_ == 1))
                        {
                            o.flag_ |= 1 << 7;
                        }
                        else if ((o.customerType_ == 0 && apdat_.IsStartPort()))
                        {
                            o.flag_ |= 1 << 7;
                        }
                        if (o.Check(1 << 7))
                        {
                            apdat_.save_.ints[75]++;
                        }
                    }
                }
                // 12時or8時(乗船客)
                if ((prevHour2 < 12 && 12 <= hour || prevHour2 < 8 && 8 <= hour && apdat_.save_.ints[55] != -1 && apdat_.IsStartPort()))
                {
                    // On the 12 o'clock crossing, or at 8 o'clock when save_.ints[55] is set at
                    // the start port, lodgers whose character is flagged 1<<8 get 1<<7. During
                    // examSection_ 3 this applies only to those with 2 or more lodgingDays_, or
                    // with no excursion_, no follow_ and no visit to a model 143 building. Invite
                    // guests are flagged in every case.
                    game.Map map = apdat_.maps_[0];
                    for (int i = 0; i < map.humans_[1].Size(); i++)
                    {
                        game.Human o = (game.Human)map.humans_[1].ElementAt(i);
                        if ((o.lodgingDays_ <= 0))
                        {
                            continue;
                        }
                        data.Character ch = o.GetCharacter();
                        if (ch.Check(1 << 8))
                        {
                            if ((apdat_.examSection_ == 3))
                            {
                                if ((o.excursion_ == null && o.follow_ == null))
                                {
                                    if ((o.visit_ == null || o.visit_.model_.id_ != 143))
                                    {
                                        o.flag_ |= 1 << 7;
                                        continue;
                                    }
                                }
                                if ((2 <= o.lodgingDays_))
                                {
                                    o.flag_ |= 1 << 7;
                                }
                            }
                            else
                            {
                                o.flag_ |= 1 << 7;
                            }
                        }
                        else if ((o.inviteInvest_ != -1))
                        {
                            o.flag_ |= 1 << 7;
                        }
                    }
                }
                errLine_ = 101;
                // 親善会の会場を用意する
                if ((apdat_.save_.ints[42] != apdat_.GetStartPort() && prevHour2 < 7 && 7 <= hour))
                {
                    // On the 7 o'clock crossing away from the start port, every excursion_ in
                    // maps_[0].humans_[1] is cleared first, so DecideExcursionMembers picks
                    // members afresh for each building in modelTable_[143].
                    for (int i = 0; i < apdat_.maps_[0].humans_[1].Size(); i++)
                    {
                        game.Human o = (game.Human)apdat_.maps_[0].humans_[1].ElementAt(i);
                        o.excursion_ = null;
                    }
                    java.util.Vector tt = apdat_.maps_[0].modelTable_[143];
                    for (int i = 0; i < tt.Size(); i++)
                    {
                        game.Building o = (game.Building)tt.ElementAt(i);
                        apdat_.DecideExcursionMembers(o);
                    }
                }
                errLine_ = 102;
                // Port cycle in save_.ints[45]; boarding, set by these branches, feeds the
                // save_.ints[39]/[40] counters after them. State 1 lowers save_.ints[43] by 2 per
                // call, or by 1 once it is below BOTTOM_INFO_BAR. At 0, save_.ints[46] counts up;
                // once it passes 10, save_.ints[44] falls each call, and when that reaches 0 the
                // cycle moves to state 2. boarding follows the step and is 0 after arrival.
                if ((state == 1))
                {
                    errLine_ = 103;
                    int y = apdat_.save_.ints[43];
                    int increase = 2;
                    if ((y < BOTTOM_INFO_BAR))
                    {
                        increase = 1;
                    }
                    apdat_.save_.ints[43] -= increase;
                    // 入港する
                    if ((apdat_.save_.ints[43] <= 0))
                    {
                        increase = 0;
                        apdat_.save_.ints[43] = 0;
                        apdat_.save_.ints[46]++;
                        if ((10 < apdat_.save_.ints[46]))
                        {
                            apdat_.save_.ints[44]--;
                            if (apdat_.save_.ints[44] <= 0)
                            {
                                apdat_.save_.ints[45] = 2;
                                apdat_.save_.ints[46] = 0;
                            }
                        }
                    }
                    boarding = increase;
                    errLine_ = 104;
                }
                else if ((state == 2))
                {
                    errLine_ = 105;
                    // State 2 places gangway chips. Each gangway_ entry g is [countdown, deck, x,
                    // y, model, frame, ..., gangwayType]. A negative countdown means done, 0 means
                    // place it now, and each entry still counting is lowered by one. all stays
                    // true only when every entry was already negative, so the state ends on the
                    // call after the last chip appears.
                    bool all = true;
                    for (int m = 0; m < apdat_.maps_.Length; m++)
                    {
                        game.Map map = apdat_.maps_[m];
                        if ((map == null))
                        {
                            continue;
                        }
                        bool updateChip = false;
                        bool[] upDeck = new bool[map.deck_.Length];
                        // update_ is off while gangway chips are built or swapped and is switched
                        // back on once the map's batch is done.
                        map.update_ = false;
                        for (int i = 0; i < map.gangway_.Length; i++)
                        {
                            int[] g = map.gangway_[i];
                            if ((g[0] < 0))
                            {
                                continue;
                            }
                            if ((g[0] == 0))
                            {
                                game.MapChip gc = map.deck_[g[1]].mapchips_[g[3]][g[2]];
                                if ((gc == null))
                                {
                                    gc = map.Build(g[4], g[1], g[2], g[3], true, g[5]);
                                }
                                else
                                {
                                    // A chip already holding the gangway model only changes frame.
                                    // A different model is destroyed and rebuilt as the gangway,
                                    // and the old model goes onto the new chip's under-stack
                                    // unless it is already there, so the previous tile is kept
                                    // beneath it.
                                    int prevModel = gc.GetModelId();
                                    int prevFrame = gc.GetFrame();
                                    if ((gc.GetModelId() == g[4]))
                                    {
                                        gc.SetFrame(g[5]);
                                    }
                                    else
                                    {
                                        map.Destruct(gc);
                                        gc = map.Build(g[4], gc.deck_, gc.xi_, gc.yi_, true, g[5]);
                                        if ((!gc.CheckEqualUnderStack(prevModel)))
                                        {
                                            gc.InsertUnderStack(prevModel, prevFrame, 0);
                                        }
                                    }
                                }
                                if ((gc.GetModel().type_ == 4))
                                {
                                    gc.GetBuilding().gangwayType_ = g[g.Length - 1];
                                }
                                upDeck[gc.deck_] = true;
                                updateChip = true;
                            }
                            g[0]--;
                            all = false;
                        }
                        map.update_ = true;
                        // UpdateNeighborChips runs only for decks that received a chip, and the
                        // view is invalidated once per map.
                        if ((updateChip))
                        {
                            for (int i = 0; i < upDeck.Length; i++)
                            {
                                if ((upDeck[i]))
                                {
                                    map.UpdateNeighborChips(i);
                                }
                            }
                            map.invalidViewInfo_ = true;
                        }
                    }
                    errLine_ = 106;
                    // When every entry is done, the cycle moves to state 3, maps_[0] links refresh
                    // and the off-screen view resets. The port's portInEvent_ runs on the first
                    // visit, when portInCount_ is 1 and it has not finished. At the start port,
                    // event 176 runs, or 209 when save_.ints[71] is 0 or less; neither runs again
                    // once either has run. maps_[1] must exist here.
                    if ((all))
                    {
                        apdat_.save_.ints[45] = 3;
                        // 港情報の更新
                        apdat_.maps_[0].UpdateLinkBuildings();
                        apdat_.maps_[1].invalidViewInfo_ = true;
                        ResetOffscreen();
                        data.CountryData c = apdat_.countryData_[apdat_.save_.ints[42]];
                        if ((apdat_.countryData_[apdat_.save_.ints[42]].portInCount_ == 1 && !c.finishedPortInEvent_))
                        {
                            c.finishedPortInEvent_ = true;
                            apdat_.ExecuteScript(c.portInEvent_, true, apdat_.save_.strs[0] + "\t" + c.name_, null, 0);
                        }
                        if ((!apdat_.CheckAlreadyEvent(176)) && (!apdat_.CheckAlreadyEvent(209)) && apdat_.save_.ints[42] == apdat_.GetStartPort())
                        {
                            int eventId = 176;
                            if ((apdat_.save_.ints[71] <= 0))
                            {
                                eventId = 209;
                            }
                            apdat_.ExecEvent(eventId, apdat_.save_.strs[0] + "\t" + c.name_ + "\t" + YEN(apdat_.save_.ints[70]) + "\t" + apdat_.save_.ints[71], null);
                        }
                    }
                    errLine_ = 107;
                }
                else if ((state == 4))
                {
                    errLine_ = 108;
                    // State 4 counts save_.ints[46] down. Once it is at or below 0, each call
                    // checks that maps_[1].humans_[0] is empty, no maps_[1].humans_[1] human has a
                    // home_ or is on a gangway, and no maps_[0].humans_[0] human is on a gangway.
                    // Only then does the cycle move to state 5.
                    if ((--apdat_.save_.ints[46] <= 0))
                    {
                        errLine_ = 109;
                        bool zero = true;
                        if ((apdat_.maps_[1].humans_[0].Size() > 0))
                        {
                            zero = false;
                        }
                        else
                        {
                            java.util.Vector v = apdat_.maps_[1].humans_[1];
                            for (int i = 0; i < v.Size(); i++)
                            {
                                game.Human o = (game.Human)v.ElementAt(i);
                                if ((o.home_ != null) || o.CheckOnGangway())
                                {
                                    zero = false;
                                    break;
                                }
                            }
                        }
                        if ((zero))
                        {
                            java.util.Vector v = apdat_.maps_[0].humans_[0];
                            for (int i = 0; i < v.Size(); i++)
                            {
                                game.Human o = (game.Human)v.ElementAt(i);
                                if (o.CheckOnGangway())
                                {
                                    zero = false;
                                    break;
                                }
                            }
                        }
                        if ((zero))
                        {
                            apdat_.save_.ints[45] = 5;
                        }
                        errLine_ = 110;
                    }
                    errLine_ = 111;
                }
                else if ((state == 5))
                {
                    // State 5 walks the gangway_ countdowns like state 2, but destroys each chip
                    // when its countdown reaches 0 instead of building it. When all entries are
                    // negative, it moves to state 7 (save_.ints[55] set at the start port,
                    // save_.ints[57] reset) or to state 6, and maps_[0] links refresh.
                    bool all = true;
                    errLine_ = 112;
                    for (int m = 0; m < apdat_.maps_.Length; m++)
                    {
                        game.Map map = apdat_.maps_[m];
                        if ((map == null))
                        {
                            continue;
                        }
                        bool updateChip = false;
                        map.update_ = false;
                        for (int i = 0; i < map.gangway_.Length; i++)
                        {
                            int[] g = map.gangway_[i];
                            if ((g[0] < 0))
                            {
                                continue;
                            }
                            if ((g[0] == 0))
                            {
                                game.MapChip gc = map.deck_[g[1]].mapchips_[g[3]][g[2]];
                                if ((gc != null))
                                {
                                    map.Destruct(gc);
                                }
                                updateChip = true;
                            }
                            g[0]--;
                            all = false;
                        }
                        map.update_ = true;
                        if ((updateChip))
                        {
                            map.invalidViewInfo_ = true;
                        }
                    }
                    errLine_ = 113;
                    if ((all))
                    {
                        bool forceShuttle = (apdat_.save_.ints[55] != -1 && apdat_.GetStartPort() == apdat_.save_.ints[42]);
                        if ((forceShuttle))
                        {
                            apdat_.save_.ints[45] = 7;
                            apdat_.save_.ints[57] = 0;
                        }
                        else
                        {
                            // On entering state 6, each maps_[1].humans_[1] human in state 14
                            // draws Random(6): values 0, 1 and 2 show bubbles 26, 27 and 28 with a
                            // random extra of 20 plus Random(80), and other values show none. A
                            // popup then reports save_.ints[69] new boarders, worded by
                            // IsStartPort().
                            apdat_.save_.ints[45] = 6;
                            java.util.Vector v = apdat_.maps_[1].humans_[1];
                            for (int i = 0; i < v.Size(); i++)
                            {
                                game.Human o = (game.Human)v.ElementAt(i);
                                if ((o.state_ == 14))
                                {
                                    int r = main.AppData.Random(6);
                                    if ((r == 0))
                                    {
                                        o.SetFukidashi(26, 20, 20 + main.AppData.Random(80));
                                    }
                                    if ((r == 1))
                                    {
                                        o.SetFukidashi(27, 20, 20 + main.AppData.Random(80));
                                    }
                                    if ((r == 2))
                                    {
                                        o.SetFukidashi(28, 20, 20 + main.AppData.Random(80));
                                    }
                                }
                            }
                            // お客が乗船してきたことを告げる
                            string info = string.Empty;
                            if ((apdat_.save_.ints[69] > 0))
                            {
                                if ((apdat_.IsStartPort()))
                                {
                                    info = LT("<co=000080>旅行客</co> <0>人が新たに乗船しました", apdat_.save_.ints[69]);
                                }
                                else
                                {
                                    info = LT("<co=000080>移動客</co> <0>人が新たに乗船しました", apdat_.save_.ints[69]);
                                }
                                apdat_.AddPopupMessage(0, info);
                            }
                        }
                        // 港情報の更新
                        apdat_.maps_[0].UpdateLinkBuildings();
                    }
                    errLine_ = 114;
                }
                else if ((state == 6))
                {
                    errLine_ = 115;
                    // State 6 first raises save_.ints[44] to 44, then counts save_.ints[46]. After
                    // 20, it pushes save_.ints[43] negative by 2 per call (1 while its magnitude
                    // is below BOTTOM_INFO_BAR) until it reaches -GetPortOutLength(). Sound 12
                    // plays on the call where ints[46] equals 10.
                    if ((apdat_.save_.ints[44] < 44))
                    {
                        apdat_.save_.ints[44]++;
                    }
                    else
                    {
                        errLine_ = 116;
                        apdat_.save_.ints[46]++;
                        if ((apdat_.save_.ints[46] > 20))
                        {
                            int y = -apdat_.save_.ints[43];
                            int increase = 2;
                            if ((y < BOTTOM_INFO_BAR))
                            {
                                increase = 1;
                            }
                            apdat_.save_.ints[43] -= increase;
                            if ((apdat_.save_.ints[43] <= -apdat_.GetPortOutLength()))
                            {
                                increase = 0;
                                apdat_.save_.ints[42] = -1;
                                apdat_.save_.ints[43] = 0;
                                apdat_.save_.ints[45] = 0;
                                apdat_.save_.ints[46] = 0;
                                // From here on maps_[1] is null until a later arrival, so state 0
                                // code such as the customer list and the per-map loops checks it
                                // before use.
                                apdat_.maps_[1].Dispose();
                                apdat_.maps_[1] = null;
                                apdat_.save_.ints[52] = apdat_.GetTime();
                                apdat_.MoveNextSchedule();
                            }
                            boarding = increase;
                        }
                        errLine_ = 117;
                        if ((apdat_.save_.ints[46] == 10))
                        {
                            apdat_.PlaySe(12);
                        }
                    }
                    errLine_ = 118;
                }
                else if ((state == 0))
                {
                    // State 0 keeps boarding at 2. On the 5 o'clock crossing, MoveNextSchedule
                    // runs first, so save_.ints[48] / 2 is read after it to pick the cruisePlan_
                    // destination; arrival is forced when save_.ints[55] is set and that is the
                    // start port. Crossing 4:20 posts a popup. Crossing 4:50 while save_.ints[1]
                    // is 3 or 9 runs event 228 once, then 186 on later occasions, and pushes
                    // SubForm 38.
                    errLine_ = 119;
                    boarding = 2;
                    if ((prevHour2 < 5 && 5 <= hour))
                    {
                        apdat_.MoveNextSchedule();
                        int press = apdat_.save_.ints[48] / 2;
                        int destination = apdat_.cruisePlan_[press];
                        bool forcePort = (apdat_.save_.ints[55] != -1 && destination == apdat_.GetStartPort());
                        apdat_.ArrivalPort(destination, forcePort);
                    }
                    int hm = 4 * 60 * 60 + 20 * 60;
                    if ((time0 < hm && hm <= time2))
                    {
                        apdat_.AddPopupMessage(0, "まもなく港に到着します");
                    }
                    errLine_ = 120;
                    hm = 4 * 60 * 60 + 50 * 60;
                    if ((time0 < hm && hm <= time2))
                    {
                        int cruise = apdat_.save_.ints[1];
                        if ((cruise == 3 || cruise == 9))
                        {
                            if (!apdat_.CheckAlreadyEvent(228))
                            {
                                apdat_.ExecEvent(228, java.lang.JString.ValueOf(cruise + 1), null);
                            }
                            else
                            {
                                apdat_.ExecEvent(186, java.lang.JString.ValueOf(cruise + 1), null);
                            }
                            SubForm sf = new SubForm(38);
                            Push(sf);
                        }
                    }
                    errLine_ = 121;
                }
                else if ((state == 3))
                {
                    errLine_ = 122;
                    // all becomes true while any maps_[0].humans_[1] human carries flag 1<<7 or
                    // any maps_[1].humans_[1] human has a home_, and the ship stays in state 3
                    // while it is true.
                    bool all = false;
                    if ((!all))
                    {
                        for (int i = 0; i < apdat_.maps_[0].humans_[1].Size(); i++)
                        {
                            game.Human o = (game.Human)apdat_.maps_[0].humans_[1].ElementAt(i);
                            if ((bririlin.unity.util.BitUtil.Check(o.flag_, 1 << 7)))
                            {
                                all = true;
                                break;
                            }
                        }
                    }
                    errLine_ = 123;
                    if ((!all))
                    {
                        for (int i = 0; i < apdat_.maps_[1].humans_[1].Size(); i++)
                        {
                            game.Human o = (game.Human)apdat_.maps_[1].humans_[1].ElementAt(i);
                            if ((o.home_ != null))
                            {
                                all = true;
                                break;
                            }
                        }
                    }
                    errLine_ = 124;
                    // At the start port with save_.ints[55] set and state_ 0 or 6,
                    // DeparturePort(true) runs once maps_[0].humans_[1] is empty. Otherwise
                    // departure waits for hour 16, and then every maps_[1].humans_[1] human with
                    // no home_ and not on a gangway has its queue, script and target cleared,
                    // faces dir 3 and enters state 14.
                    if ((state_ == 0 || state_ == 6) && (apdat_.save_.ints[55] != -1 && apdat_.save_.ints[42] == apdat_.GetStartPort()))
                    {
                        if ((!all && apdat_.maps_[0].humans_[1].Size() == 0))
                        {
                            apdat_.DeparturePort(true);
                        }
                    }
                    else if ((!all && 16 <= hour))
                    {
                        apdat_.DeparturePort();
                        { // 出港時、房の客を外に放出する
                            for (int i = 0; i < apdat_.maps_[1].humans_[1].Size(); i++)
                            {
                                game.Human o = (game.Human)apdat_.maps_[1].humans_[1].ElementAt(i);
                                if ((o.home_ == null && !o.CheckOnGangway()))
                                {
                                    o.ClearQueue();
                                    o.ClearScript();
                                    o.ClearTarget();
                                    o.dir_ = 3;
                                    o.ChangeState(14);
                                }
                            }
                        }
                    }
                    errLine_ = 125;
                }
                else if ((state == 7))
                {
                    errLine_ = 126;
                    // State 7 fires event 170 on the call where save_.ints[57] is 5, and from
                    // count 11 onward also raises save_.ints[56] each call. At 50 the deck grows:
                    // ExtendDeck when save_.ints[74] is 0, otherwise every deck Expands by it.
                    // Setup reruns, save_.ints[54] rises, the view moves to the last deck index,
                    // ArrivalPort repeats for the same port, and the cycle moves to state 8.
                    if (apdat_.save_.ints[57] == 5)
                    {
                        apdat_.ExecEvent(170, null, null);
                    }
                    int deckStart = apdat_.save_.ints[56];
                    apdat_.save_.ints[57]++;
                    if ((10 < apdat_.save_.ints[57]))
                    {
                        apdat_.save_.ints[56]++;
                    }
                    if ((50 <= apdat_.save_.ints[57]))
                    {
                        if ((apdat_.save_.ints[74] == 0))
                        {
                            apdat_.maps_[0].ExtendDeck();
                        }
                        else
                        {
                            for (int i = 0; i < apdat_.maps_[0].deck_.Length; i++)
                            {
                                apdat_.maps_[0].deck_[i].Expand(apdat_.save_.ints[74], true);
                            }
                        }
                        apdat_.maps_[0].Setup();
                        apdat_.save_.ints[54]++;
                        apdat_.save_.ints[45] = 8;
                        apdat_.save_.ints[57] = 0;
                        apdat_.save_.ints[37] = apdat_.maps_[0].deck_.Length - 1;
                        apdat_.ArrivalPort(apdat_.save_.ints[42], false);
                        // maps_[1] humans whose first script entry starts with 7 have that entry
                        // dropped.
                        for (int i = 0; i < apdat_.maps_[1].humans_[1].Size(); i++)
                        {
                            game.Human human = (game.Human)apdat_.maps_[1].humans_[1].ElementAt(i);
                            int[] s = human.GetFirstScript();
                            if ((s != null && s[0] == 7))
                            {
                                human.script_.RemoveElementAt(0);
                            }
                        }
                    }
                    errLine_ = 127;
                    // The view of maps_[0] is invalidated and the off-screen buffer reset only on
                    // the call where save_.ints[56] first leaves 0; later changes do not trigger a
                    // redraw here.
                    if ((deckStart != apdat_.save_.ints[56]))
                    {
                        if ((deckStart == 0))
                        {
                            apdat_.maps_[0].invalidViewInfo_ = true;
                            apdat_.frmGame_.ResetOffscreen();
                        }
                    }
                    errLine_ = 128;
                }
                else if ((state == 8))
                {
                    errLine_ = 129;
                    // State 8 lowers save_.ints[56] each call. At 0 it runs the event id stored in
                    // save_.ints[55], passing deck_.Length - GetOpenDeck() - 1 as text, then
                    // clears ints[55] to -1, resets ints[46] and moves to state 2 with a view
                    // refresh.
                    apdat_.save_.ints[57]++;
                    apdat_.save_.ints[56]--;
                    errLine_ = 130;
                    game.Map m0 = apdat_.maps_[0];
                    if ((apdat_.save_.ints[56] <= 0))
                    {
                        apdat_.save_.ints[56] = 0;
                        apdat_.ExecEvent(apdat_.save_.ints[55], java.lang.JString.ValueOf(m0.deck_.Length - m0.GetOpenDeck() - 1), null);
                        apdat_.save_.ints[55] = -1;
                        apdat_.save_.ints[45] = 2;
                        apdat_.save_.ints[46] = 0;
                        m0.invalidViewInfo_ = true;
                        apdat_.frmGame_.ResetOffscreen();
                    }
                    errLine_ = 131;
                }
                errLine_ = 132;
                // save_.ints[39] advances by boarding modulo BOTTOM_INFO_BAR. save_.ints[40] is -1
                // whenever boarding is 0. Otherwise it restarts from 0 and steps by boarding * 5
                // modulo 1000; with boarding 2 it goes -1, then 10, then 20.
                apdat_.save_.ints[39] = (apdat_.save_.ints[39] + boarding) % BOTTOM_INFO_BAR;
                if ((boarding == 0))
                {
                    apdat_.save_.ints[40] = -1;
                }
                else
                {
                    if ((apdat_.save_.ints[40] == -1))
                    {
                        apdat_.save_.ints[40] = 0;
                    }
                    apdat_.save_.ints[40] = (apdat_.save_.ints[40] + boarding * 5) % 1000;
                }
                errLine_ = 133;
                // human2 follows the human being processed so the log lines in the catch blocks
                // can name it.
                game.Human human2 = null;
                int idx = -1;
                try
                {
                    // Control(-1) runs for every human, walking allHumans_ from the last index
                    // down. An exception is logged with the index and character when Config.PRINT
                    // is set, then rethrown, which ends this update.
                    idx = apdat_.allHumans_.Size() - 1;
                    for (; 0 <= idx; idx--)
                    {
                        // 全人物の制御
                        game.Human o = (game.Human)apdat_.allHumans_.ElementAt(idx);
                        human2 = o;
                        o.Control(-1);
                    }
                }
                catch (System.Exception ex)
                {
                    if (bririlin.common.cfg.Config.PRINT)
                    {
                        bririlin.unity.util.Log.Info(ex);
                        bririlin.unity.util.Log.Info("human.control[" + idx + "]でｴﾗｰが発生", null);
                        bririlin.unity.util.Log.Info(string.Empty + human2.characterIndex_ + ":" + human2.GetCharacter().name_, null);
                    }
                    throw ex;
                }
                errLine_ = 134;
                java.util.Vector invalidHumans = null;
                // A human whose Update(-1) returns false or throws goes on invalidHumans; the
                // others get RecordPosition. The list is created only when first needed, and the
                // removals happen after the walk rather than during it.
                idx = apdat_.allHumans_.Size() - 1;
                for (; 0 <= idx; idx--)
                {
                    game.Human o = (game.Human)apdat_.allHumans_.ElementAt(idx);
                    human2 = o;
                    try
                    {
                        bool valid = o.Update(-1);
                        if ((!valid))
                        {
                            if ((invalidHumans == null))
                            {
                                invalidHumans = new java.util.Vector();
                            }
                            invalidHumans.AddElement(o);
                            continue;
                        }
                        o.RecordPosition();
                    }
                    catch (System.Exception e)
                    {
                        if (bririlin.common.cfg.Config.PRINT)
                        {
                            bririlin.unity.util.Log.Info(e);
                            bririlin.unity.util.Log.Info("human.update[" + idx + "]でｴﾗｰが発生", null);
                            bririlin.unity.util.Log.Info(string.Empty + human2.characterIndex_ + ":" + human2.GetCharacter().name_, null);
                        }
                        if ((invalidHumans == null))
                        {
                            invalidHumans = new java.util.Vector();
                        }
                        invalidHumans.AddElement(o);
                    }
                }
                errLine_ = 135;
                if ((invalidHumans != null))
                {
                    for (int i = 0; i < invalidHumans.Size(); i++)
                    {
                        try
                        {
                            apdat_.RemoveHuman((game.Human)invalidHumans.ElementAt(i));
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                errLine_ = 136;
                // focus_ is dropped when it is no longer in maps_[0].allHumans_ or carries flag
                // 1<<9. If it is on another deck, the view follows it only when its map is type 0
                // and trackingFocus_ is set; otherwise focus_ is dropped.
                if ((focus_ != null))
                {
                    if ((apdat_.maps_[0].allHumans_.IndexOf(focus_) == -1))
                    {
                        focus_ = null;
                    }
                }
                if ((focus_ != null))
                {
                    if ((focus_.Check(1 << 9)))
                    {
                        focus_ = null;
                    }
                }
                if ((focus_ != null))
                {
                    if ((apdat_.save_.ints[37] != focus_.deck_))
                    {
                        if (focus_.map_.type_ == 0 && trackingFocus_)
                        {
                            ChangeDeck(focus_.deck_);
                        }
                        else
                        {
                            focus_ = null;
                        }
                    }
                }
                errLine_ = 137;
                errLine_ = 20;
                // 建物の制御
                bool addEffect = false;
                // Buildings in updateBuildings_ update while update_ is off. One that throws is
                // removed and i is stepped back so the next is not skipped. If any Update returns
                // true, the view and off-screen buffer refresh once.
                apdat_.maps_[0].update_ = false;
                for (int i = 0; i < apdat_.maps_[0].updateBuildings_.Size(); i++)
                {
                    try
                    {
                        game.Building b = (game.Building)apdat_.maps_[0].updateBuildings_.ElementAt(i);
                        if ((b.Update()))
                        {
                            addEffect = true;
                        }
                    }
                    catch (System.Exception)
                    {
                        apdat_.maps_[0].updateBuildings_.RemoveElementAt(i);
                        i--;
                    }
                }
                apdat_.maps_[0].update_ = true;
                if ((addEffect))
                {
                    apdat_.maps_[0].invalidViewInfo_ = true;
                    apdat_.frmGame_.ResetOffscreen();
                }
                errLine_ = 21;
                errLine_ = BOTTOM_INFO_BAR;
                // Focus input, only in state_ 0 on the frameCount 0 pass; focusWait_ drops every
                // call. A cursor move onto a human makes it focus_ with focusWait_ 6. A move onto
                // no one drops the old focus over a chip flagged 1<<4 or once focusWait_ has run
                // out. Any move stops tracking. Without a move, a human under the cursor is
                // focused while cursorHideWait_ is above 0 and tracking is off.
                if ((frameCount == 0) && (state_ == 0))
                {
                    // 人物の注視
                    focusWait_--;
                    bool cursorMoved = MoveCursor();
                    if ((cursorMoved))
                    {
                        game.Human o = GetHuman();
                        if ((focus_ != null))
                        {
                            if ((apdat_.maps_[0].allHumans_.IndexOf(focus_) == -1))
                            {
                                focus_ = null;
                            }
                        }
                        if ((o == null))
                        {
                            if ((focus_ != null))
                            {
                                game.MapChip chip = GetCursorChip();
                                if ((chip != null))
                                {
                                    if (chip.Check(1 << 4))
                                    {
                                        focus_ = null;
                                    }
                                }
                                if ((focusWait_ <= 0))
                                {
                                    focus_ = null;
                                }
                            }
                        }
                        else
                        {
                            focus_ = o;
                            focusWait_ = 6;
                        }
                        trackingFocus_ = false;
                    }
                    else if ((!trackingFocus_ && (0 < cursorHideWait_)))
                    {
                        game.Human o = GetHuman();
                        if ((o != null))
                        {
                            focus_ = o;
                            focusWait_ = 6;
                        }
                    }
                    // While tracking, the cursor is pinned 10 above the focused human's sprite,
                    // the same offset the glide at the top aims for.
                    if ((trackingFocus_))
                    {
                        if ((focus_ == null))
                        {
                            trackingFocus_ = false;
                        }
                        else
                        {
                            SetCursor(focus_.drawX_, focus_.drawY_ - focus_.GetHeight() - 10);
                        }
                    }
                    // Key 1<<20 on a focused human opens SubForm 20 for it when tracking, or calls
                    // StartCatch otherwise, and the call returns false. Without a focus, a chip
                    // flagged 1<<4 or of model type 1 opens SubForm 16 for that chip.
                    if ((canvas_.CheckKeyPulse(1 << 20)))
                    {
                        if ((focus_ != null))
                        {
                            if ((trackingFocus_))
                            {
                                SubForm sf = new SubForm(20);
                                sf.human_ = focus_;
                                sf.chara_ = focus_.GetCharacter();
                                Push(sf);
                            }
                            else
                            {
                                StartCatch(focus_);
                            }
                            return false;
                        }
                        game.MapChip chip = GetCursorChip();
                        if ((chip != null))
                        {
                            if (chip.Check(1 << 4) || chip.GetModelType() == 1)
                            {
                                SubForm sf = new SubForm(16);
                                sf.mapchip_ = chip;
                                return Push(sf);
                            }
                        }
                    }
                }
            }
            else if (state_ == 1)
            {
                // state_ 1 places model buildNo_. buildEffectWait_ runs down each call and is
                // cancelled when the cursor is off any chip or leaves the cell in
                // buildEffectX_/Y_.
                if (0 < buildEffectWait_)
                {
                    buildEffectWait_--;
                }
                if ((frameCount == 0))
                {
                    MoveCursor();
                    game.MapChip chip = GetCursorChip();
                    if ((chip == null || 0 < buildEffectWait_ && (chip.xi_ != buildEffectX_ || chip.yi_ != buildEffectY_)))
                    {
                        buildEffectWait_ = 0;
                    }
                    if ((canvas_.CheckKeyPulse(1 << 20) && chip != null))
                    {
                        data.ChipModel model = apdat_.chipModels_[buildNo_];
                        // Models 116 and 117 are not placed here. After the money check, the cell,
                        // its buildPerInfo_ code and the model are stored. The view then moves to
                        // deck index + 1 with the cursor Y lowered by 30, a red-frame popup is
                        // posted, and state_ 8 takes over.
                        if (model.id_ == 116 || model.id_ == 117)
                        {
                            if ((model.price_ > apdat_.save_.lngs[0]))
                            {
                                return Push(SubForm.MakeDialog("資金が足りません"));
                            }
                            // The last deck index is refused because this mode switches the view
                            // to index + 1.
                            if ((apdat_.save_.ints[37] == apdat_.maps_[0].deck_.Length - 1))
                            {
                                return Push(SubForm.MakeDialog(GetBuildImpossibleExplain(buildPerInfo_[chip.yi_][chip.xi_])));
                            }
                            stairwayBuildX_ = chip.xi_;
                            stairwayBuildY_ = chip.yi_;
                            stairwayBuildInfo_ = buildPerInfo_[chip.yi_][chip.xi_];
                            stairwayBuildModel_ = model.id_;
                            // When the chip under the cursor exists and IsEmptyChip() reports it
                            // empty, the stored model becomes 117 instead of the picked one.
                            if (chip.map_.deck_[chip.deck_].mapchips_[stairwayBuildY_][stairwayBuildX_] != null && chip.map_.deck_[chip.deck_].mapchips_[stairwayBuildY_][stairwayBuildX_].IsEmptyChip())
                            {
                                stairwayBuildModel_ = 117;
                            }
                            SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5] - 30);
                            ChangeDeck(apdat_.save_.ints[37] + 1);
                            apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                            apdat_.AddPopupMessage(0, "<co=c80000>赤枠</co>の範囲が破壊されます", DLGID_TESTLIMIT, 10, 88);
                            ChangeState(8);
                        }
                        else if ((buildPermissions_[chip.yi_][chip.xi_]))
                        {
                            // 建築可能なとき
                            if ((model.price_ > apdat_.save_.lngs[0]))
                            {
                                return Push(SubForm.MakeDialog("資金が足りません"));
                            }
                            // On a permitted cell the price is charged and reported before
                            // building. Each cell of the footprint, counted left and up from the
                            // cursor cell, keeps its current model on its under-stack when it is
                            // flagged 1<<10 or is type 1 and not already stacked. A 2 by 2 model
                            // at (5, 7) covers (5,7), (4,7), (5,6) and (4,6).
                            apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                            apdat_.SubMoney(model.price_);
                            apdat_.AddReport(1, 2, model.price_);
                            apdat_.PlaySe(8);
                            BuildBefore();
                            for (int i = 0; i < model.sizeHeight_; i++)
                            {
                                for (int j = 0; j < model.sizeWidth_; j++)
                                {
                                    int x = chip.xi_ - j;
                                    int y = chip.yi_ - i;
                                    game.MapChip parent = chip.map_.deck_[chip.deck_].mapchips_[y][x];
                                    if (parent.Check(1 << 10) || parent.GetModelType() == 1)
                                    {
                                        if ((!parent.CheckEqualUnderStack(parent.GetModelId())))
                                        {
                                            parent.InsertUnderStack(parent.GetModelId(), parent.GetFrame(), 0);
                                        }
                                    }
                                }
                            }
                            // Models flagged 1<<5 use stock in haveChipModels_, floored at 0. When
                            // the stock runs out, the mode returns to state_ 0; otherwise
                            // BuildMode reruns for the next placement. buildEffectX_/Y_ and
                            // buildEffectWait_ 40 then mark the new cell.
                            if ((model.Check(1 << 5)))
                            {
                                apdat_.haveChipModels_[buildNo_] = main.AppData.ClampMin(apdat_.haveChipModels_[buildNo_] - 1, 0);
                            }
                            apdat_.maps_[0].Build(buildNo_, chip.deck_, chip.xi_, chip.yi_, false);
                            if ((apdat_.chipModels_[buildNo_].Check(1 << 5) && apdat_.haveChipModels_[buildNo_] <= 0))
                            {
                                // 小物は在庫が0なら建築モード脱出
                                apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                                ChangeState(0);
                            }
                            else
                            {
                                BuildMode(buildNo_);
                            }
                            buildEffectX_ = chip.xi_;
                            buildEffectY_ = chip.yi_;
                            buildEffectWait_ = 40;
                            BuildAfter();
                        }
                        else
                        {
                            // 何かしらの理由で建築不可能
                            return Push(SubForm.MakeDialog(GetBuildImpossibleExplain(buildPerInfo_[chip.yi_][chip.xi_])));
                        }
                    }
                    else if ((apdat_.IsPushSoftLabel(3)))
                    {
                        apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                        ChangeState(0);
                    }
                    else if ((apdat_.IsPushSoftLabel(17)))
                    {
                    }
                }
            }
            else if (state_ == 8)
            {
                // 階段置換
                if ((frameCount == 0))
                {
                    // state_ 8 confirms the stairway chosen in state_ 1 on the deck one below the
                    // view (save_.ints[37] - 1); a non-zero stairwayBuildInfo_ refuses with its
                    // explanation. For buildNo_ 116, footprint cells flagged 1<<3 are cleared:
                    // type 1 chips keep their model on the under-stack, and the others are
                    // destroyed, with models flagged 1<<5 returned to haveChipModels_.
                    MoveCursor(false);
                    if ((canvas_.CheckKeyPulse(1 << 20)))
                    {
                        data.ChipModel model = apdat_.chipModels_[buildNo_];
                        // 階段置換不可なら弾く
                        if (stairwayBuildInfo_ != 0)
                        {
                            return Push(SubForm.MakeDialog(GetBuildImpossibleExplain(stairwayBuildInfo_)));
                        }
                        // 破壊
                        if (buildNo_ == 116)
                        {
                            for (int i = 0; i < model.sizeHeight_; i++)
                            {
                                for (int j = 0; j < model.sizeWidth_; j++)
                                {
                                    int x = stairwayBuildX_ - j;
                                    int y = stairwayBuildY_ - i;
                                    game.MapChip mc = apdat_.maps_[0].deck_[apdat_.save_.ints[37] - 1].mapchips_[y][x];
                                    if (!mc.Check(1 << 3))
                                    {
                                        continue;
                                    }
                                    if ((mc.GetModelType() == 1))
                                    {
                                        if ((!mc.CheckEqualUnderStack(mc.GetModelId())))
                                        {
                                            mc.InsertUnderStack(mc.GetModelId(), mc.GetFrame(), 0);
                                        }
                                    }
                                    else
                                    {
                                        if ((mc.Check(1 << 5)))
                                        {
                                            apdat_.haveChipModels_[mc.GetModelId()]++;
                                        }
                                        apdat_.maps_[0].Destruct(mc, true);
                                    }
                                }
                            }
                        }
                        // The charge uses the price of buildNo_, while the chip built is
                        // stairwayBuildModel_, which may have become 117.
                        apdat_.PlaySe(9);
                        apdat_.SubMoney(model.price_);
                        apdat_.AddReport(1, 2, model.price_);
                        model = apdat_.chipModels_[stairwayBuildModel_];
                        BuildBefore();
                        if ((model.Check(1 << 5)))
                        {
                            apdat_.haveChipModels_[buildNo_] = main.AppData.ClampMin(apdat_.haveChipModels_[buildNo_] - 1, 0);
                        }
                        apdat_.maps_[0].Build(stairwayBuildModel_, apdat_.save_.ints[37] - 1, stairwayBuildX_, stairwayBuildY_, true);
                        apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                        ChangeState(0);
                        buildEffectWait_ = 40;
                        BuildAfter();
                    }
                    else if ((apdat_.IsPushSoftLabel(3)))
                    {
                        // Cancelling undoes the move made on entering state_ 8: cursor Y back by
                        // 30, deck index down by one, then state_ 1.
                        apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                        SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5] + 30);
                        ChangeDeck(apdat_.save_.ints[37] - 1);
                        ChangeState(1);
                    }
                }
            }
            else if (state_ == 3)
            {
                if ((frameCount == 0))
                {
                    // state_ 3 removes things. A confirm on a permitted chip of its own deck
                    // flagged 1<<7 starts a range, storing its model, deck and cell. The next
                    // confirm destroys every chip of that model inside GetBuildRoadRect() for
                    // GetDestructRoadPrice. Other chips are destroyed singly for GetDestructCost.
                    // Only a positive cost above save_.lngs[0] is refused; a cost of 0 or less
                    // always proceeds.
                    MoveCursor();
                    if ((canvas_.CheckKeyPulse(1 << 20)))
                    {
                        bool money = false;
                        if ((buildRoadStartX_ != -1))
                        {
                            // 範囲選択
                            int cost = GetDestructRoadPrice(destructRoadModel_);
                            if ((0 < cost && cost > apdat_.save_.lngs[0]))
                            {
                                money = true;
                            }
                            else
                            {
                                apdat_.PlaySe(9);
                                BuildBefore();
                                apdat_.SubMoney(cost);
                                apdat_.AddReport(1, 2, cost);
                                apdat_.maps_[0].update_ = false;
                                int[] rect = GetBuildRoadRect();
                                if ((rect != null))
                                {
                                    // rect is [x, y, width, height]: rows 0 to rect[3] - 1 and
                                    // columns 0 to rect[2] - 1 are offset from rect[0] and
                                    // rect[1], and empty cells are skipped.
                                    for (int i = 0; i < rect[3]; i++)
                                    {
                                        for (int j = 0; j < rect[2]; j++)
                                        {
                                            int x = rect[0] + j;
                                            int y = rect[1] + i;
                                            game.MapChip mc = apdat_.maps_[0].deck_[buildRoadStartDeck_].mapchips_[y][x];
                                            if (mc == null)
                                            {
                                                continue;
                                            }
                                            data.ChipModel m = mc.GetModel();
                                            if ((m != null && m.id_ == destructRoadModel_))
                                            {
                                                apdat_.maps_[0].Destruct(mc, true);
                                            }
                                        }
                                    }
                                }
                                apdat_.maps_[0].update_ = true;
                                apdat_.maps_[0].ChangeMapChip();
                                ResetOffscreen();
                                DestructMode();
                                BuildAfter();
                            }
                        }
                        else
                        {
                            // 単独削除
                            game.MapChip chip = GetCursorChip();
                            if ((chip != null))
                            {
                                if (chip.deck_ == buildPerDeck_[chip.yi_][chip.xi_] && (buildPermissions_[chip.yi_][chip.xi_]))
                                {
                                    if (chip.Check(1 << 7))
                                    {
                                        // 道路選択開始
                                        destructRoadModel_ = chip.GetModelId();
                                        buildRoadStartDeck_ = chip.deck_;
                                        buildRoadStartX_ = chip.xi_;
                                        buildRoadStartY_ = chip.yi_;
                                    }
                                    else
                                    {
                                        int cost = chip.GetDestructCost();
                                        if ((0 < cost && cost > apdat_.save_.lngs[0]))
                                        {
                                            money = true;
                                        }
                                        else
                                        {
                                            apdat_.PlaySe(9);
                                            BuildBefore();
                                            apdat_.SubMoney(cost);
                                            apdat_.AddReport(1, 2, cost);
                                            if ((chip.Check(1 << 5)))
                                            {
                                                int m = chip.GetModelId();
                                                // Removing model 117 returns stock to 116, matching
                                                // the stairway placement where 116 can be built as
                                                // 117.
                                                if ((m == 117))
                                                {
                                                    m = 116;
                                                }
                                                apdat_.haveChipModels_[m]++;
                                            }
                                            apdat_.maps_[0].Destruct(chip, true);
                                            DestructMode();
                                            BuildAfter();
                                        }
                                    }
                                }
                            }
                        }
                        if ((money))
                        {
                            return Push(SubForm.MakeDialog("資金が足りません"));
                        }
                    }
                    else if ((apdat_.IsPushSoftLabel(3)))
                    {
                        apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                        ChangeState(0);
                    }
                }
            }
            else if (state_ == 2)
            {
                if ((frameCount == 0))
                {
                    // state_ 2 lays buildNo_ over a range. The first confirm stores the start deck
                    // and cell and switches soft labels to 0 and 18. The second confirm charges
                    // GetBuildRoadPrice once and fills each cell of GetBuildRoadRect() that passes
                    // IsBuildPossible. Soft label 18 clears the start cell.
                    MoveCursor();
                    game.MapChip chip = GetCursorChip();
                    if ((canvas_.CheckKeyPulse(1 << 20)))
                    {
                        if ((buildRoadStartX_ == -1))
                        {
                            // 範囲選択開始
                            if ((chip != null))
                            {
                                buildRoadStartDeck_ = chip.deck_;
                                buildRoadStartX_ = chip.xi_;
                                buildRoadStartY_ = chip.yi_;
                                SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[18], null, null);
                            }
                        }
                        else
                        {
                            int cost = GetBuildRoadPrice(buildNo_);
                            data.ChipModel model = apdat_.chipModels_[buildNo_];
                            if ((cost > apdat_.save_.lngs[0]))
                            {
                                return Push(SubForm.MakeDialog("資金が足りません"));
                            }
                            apdat_.PlaySe(8);
                            apdat_.SubMoney(cost);
                            apdat_.AddReport(1, 2, cost);
                            BuildBefore();
                            apdat_.maps_[0].update_ = false;
                            int[] rect = GetBuildRoadRect();
                            if ((rect != null))
                            {
                                for (int i = 0; i < rect[3]; i++)
                                {
                                    for (int j = 0; j < rect[2]; j++)
                                    {
                                        int x = rect[0] + j;
                                        int y = rect[1] + i;
                                        if ((IsBuildPossible(apdat_.chipModels_[buildNo_].id_, buildRoadStartDeck_, x, y)))
                                        {
                                            game.MapChip mc = apdat_.maps_[0].deck_[buildRoadStartDeck_].mapchips_[y][x];
                                            data.ChipModel currModel = mc.GetModel();
                                            // On an open-space chip the model becomes ground. An
                                            // under-stack entry equal to the ground model, or
                                            // sharing its jointMapChip_, is overwritten with
                                            // buildNo_ and the ground refreshed; otherwise
                                            // buildNo_ is stacked if absent. Model 27 on an indoor
                                            // cell uses frame 1 instead of the model frame floored
                                            // at 0.
                                            if ((mc.CheckSpace()))
                                            {
                                                bool merged = false;
                                                int defaultFrame = main.AppData.ClampMin(apdat_.chipModels_[buildNo_].frame_, 0);
                                                if ((buildNo_ == 27 && mc.map_.deck_[mc.deck_].CheckShipIndoor(mc.xi_, mc.yi_)))
                                                {
                                                    defaultFrame = 1;
                                                }
                                                for (int j2 = 0; j2 < mc.GetUnderStackSize(); j2++)
                                                {
                                                    short[] stacks = mc.GetUnderStack(j2);
                                                    if (stacks[0] == mc.groundModel_ || apdat_.chipModels_[stacks[0]].jointMapChip_ != -1 && apdat_.chipModels_[stacks[0]].jointMapChip_ == apdat_.chipModels_[mc.groundModel_].jointMapChip_)
                                                    {
                                                        stacks[0] = (short)buildNo_;
                                                        stacks[1] = (short)defaultFrame;
                                                        merged = true;
                                                        break;
                                                    }
                                                }
                                                if ((merged))
                                                {
                                                    mc.UpdateGround();
                                                }
                                                else if ((!mc.CheckEqualUnderStack(buildNo_)))
                                                {
                                                    mc.InsertUnderStack(buildNo_, defaultFrame, 0);
                                                }
                                                // A ground model flagged 1<<6 switches to its
                                                // jointMapChip_ with the frame from GetMergeFrame,
                                                // or keeps frame 0 when that returns -1. MergeAround
                                                // and UpdateAroundInfluence then refresh the
                                                // neighbouring cells.
                                                if (mc.groundModel_ != -1 && apdat_.chipModels_[mc.groundModel_].Check(1 << 6))
                                                {
                                                    int frame = mc.map_.GetMergeFrame(mc.deck_, mc.xi_, mc.yi_, mc.groundModel_);
                                                    if ((frame == -1))
                                                    {
                                                        mc.groundModel_ = mc.groundModel_;
                                                        mc.groundFrame_ = 0;
                                                    }
                                                    else
                                                    {
                                                        mc.groundModel_ = (short)apdat_.chipModels_[mc.groundModel_].jointMapChip_;
                                                        mc.groundFrame_ = (short)frame;
                                                    }
                                                }
                                                mc.MergeAround();
                                                mc.UpdateAroundInfluence();
                                            }
                                            else
                                            {
                                                // On an occupied cell, the existing model is kept on
                                                // the under-stack when the chip is flagged 1<<10, or
                                                // when the new model's default frame is space and
                                                // the current model is type 1. buildNo_ is then
                                                // built over it.
                                                if ((mc.Check(1 << 10) || (model.CheckSpace(main.AppData.ClampMin(model.frame_, 0)) && currModel.type_ == 1)))
                                                {
                                                    if ((!mc.CheckEqualUnderStack(mc.GetModelId())))
                                                    {
                                                        mc.InsertUnderStack(mc.GetModelId(), mc.GetFrame(), 0);
                                                    }
                                                }
                                                mc = apdat_.maps_[0].Build(buildNo_, mc.deck_, x, y, false);
                                                data.ChipModel target = apdat_.chipModels_[buildNo_];
                                                // For a type 1 model built outdoors, indoor (true)
                                                // and outdoor (false) GetAttraction and GetEnergy
                                                // are compared. Event 242 fires when an outdoor
                                                // value is higher, attraction checked first; event
                                                // 241 fires when an indoor one is higher. Neither
                                                // fires once either has run.
                                                if ((target.type_ == 1 && !apdat_.CheckAlreadyEvent(241) && !apdat_.CheckAlreadyEvent(242) && mc.CheckOutdoor()))
                                                {
                                                    int a_in = target.GetAttraction(true);
                                                    int e_in = target.GetEnergy(true);
                                                    int a_out = target.GetAttraction(false);
                                                    int e_out = target.GetEnergy(false);
                                                    if ((a_in < a_out))
                                                    {
                                                        apdat_.ExecEvent(242, target.name_ + "\t" + LT("屋外") + "\t" + LT("魅力"), null);
                                                    }
                                                    else if ((e_in < e_out))
                                                    {
                                                        apdat_.ExecEvent(242, target.name_ + "\t" + LT("屋外") + "\t" + LT("活力"), null);
                                                    }
                                                    else if ((a_out < a_in))
                                                    {
                                                        apdat_.ExecEvent(241, target.name_ + "\t" + LT("屋外") + "\t" + LT("魅力"), null);
                                                    }
                                                    else if ((e_out < e_in))
                                                    {
                                                        apdat_.ExecEvent(241, target.name_ + "\t" + LT("屋外") + "\t" + LT("活力"), null);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // update_ comes back on only after the whole rectangle is written, so
                            // ChangeMapChip and ResetOffscreen run once per range, and BuildMode
                            // restarts for the next range.
                            apdat_.maps_[0].update_ = true;
                            apdat_.maps_[0].ChangeMapChip();
                            ResetOffscreen();
                            BuildMode(buildNo_);
                            BuildAfter();
                        }
                    }
                    else if ((apdat_.IsPushSoftLabel(3)))
                    {
                        apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                        ChangeState(0);
                    }
                    else if ((apdat_.IsPushSoftLabel(18)))
                    {
                        apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                        buildRoadStartX_ = -1;
                        buildRoadStartY_ = -1;
                        SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[3], null, null);
                    }
                }
            }
            else if (state_ == 4)
            {
                if ((frameCount == 0))
                {
                    // state_ 4 moves a building for a flat 20000. The first confirm on a permitted
                    // chip of its own deck, with enough money, records it as the source through
                    // ReplaceMode. Confirming the source cell again cancels. Any other permitted
                    // cell rebuilds the source model there.
                    MoveCursor();
                    if ((canvas_.CheckKeyPulse(1 << 20)))
                    {
                        bool out_money = false;
                        if ((replaceFromDeck_ != -1))
                        {
                            game.MapChip chip = GetCursorChip();
                            if ((chip != null))
                            {
                                if ((buildPermissions_[chip.yi_][chip.xi_]))
                                {
                                    if (chip.deck_ == replaceFromDeck_ && chip.xi_ == replaceFromX_ && chip.yi_ == replaceFromY_)
                                    {
                                        ReplaceMode(null);
                                    }
                                    else
                                    {
                                        data.ChipModel model = apdat_.chipModels_[buildNo_];
                                        // The source building's name, visitor records, profit and
                                        // extra values are saved before Destruct and written onto
                                        // the new building. Its visitorRecord_ is replaced by an
                                        // empty array first, so the saved array is left only on
                                        // the new building. buildCount_ is lowered so the move
                                        // does not add to the model's count.
                                        game.MapChip fromChip = apdat_.maps_[0].deck_[replaceFromDeck_].mapchips_[replaceFromY_][replaceFromX_];
                                        game.Building building = fromChip.GetBuilding();
                                        string n = building.name_;
                                        java.util.Vector[] v = building.visitorRecord_;
                                        int h = building.lastVisitorId_;
                                        int m = building.lastVisitorMonth_;
                                        bool g = building.isNameChange_;
                                        int hq = building.highestQuality_;
                                        int hc = building.highestCharge_;
                                        int ec = building.extraCharge_;
                                        int ea = building.extraAttraction_;
                                        int eq = building.extraQuality_;
                                        int lp = building.lastMonthProfit_;
                                        int tp = building.thisMonthProfit_;
                                        building.visitorRecord_ = new java.util.Vector[0];
                                        apdat_.maps_[0].Destruct(fromChip, true);
                                        apdat_.PlaySe(8);
                                        apdat_.SubMoney(20000);
                                        apdat_.AddReport(1, 2, 20000);
                                        BuildBefore();
                                        for (int i = 0; i < model.sizeHeight_; i++)
                                        {
                                            for (int j = 0; j < model.sizeWidth_; j++)
                                            {
                                                // This uses the same footprint rule as state_ 1:
                                                // cells counted left and up from the target keep
                                                // their model on the under-stack when flagged 1<<10
                                                // or of type 1.
                                                int x = chip.xi_ - j;
                                                int y = chip.yi_ - i;
                                                fromChip = chip.map_.deck_[chip.deck_].mapchips_[y][x];
                                                if (fromChip.Check(1 << 10) || fromChip.GetModelType() == 1)
                                                {
                                                    if ((!fromChip.CheckEqualUnderStack(fromChip.GetModelId())))
                                                    {
                                                        fromChip.InsertUnderStack(fromChip.GetModelId(), fromChip.GetFrame(), 0);
                                                    }
                                                }
                                            }
                                        }
                                        fromChip = apdat_.maps_[0].Build(model.id_, chip.deck_, chip.xi_, chip.yi_, false);
                                        building = fromChip.GetBuilding();
                                        building.name_ = n;
                                        building.visitorRecord_ = v;
                                        building.lastVisitorId_ = h;
                                        building.lastVisitorMonth_ = m;
                                        building.isNameChange_ = g;
                                        building.highestQuality_ = hq;
                                        building.highestCharge_ = hc;
                                        building.extraCharge_ = ec;
                                        building.extraAttraction_ = ea;
                                        building.extraQuality_ = eq;
                                        building.lastMonthProfit_ = lp;
                                        building.thisMonthProfit_ = tp;
                                        building.model_.buildCount_--;
                                        ReplaceMode(null);
                                        buildEffectWait_ = 40;
                                        BuildAfter();
                                    }
                                }
                            }
                        }
                        else
                        {
                            game.MapChip chip = GetCursorChip();
                            if ((chip != null))
                            {
                                if (chip.deck_ == buildPerDeck_[chip.yi_][chip.xi_] && (buildPermissions_[chip.yi_][chip.xi_]))
                                {
                                    if (20000L > apdat_.save_.lngs[0])
                                    {
                                        return Push(SubForm.MakeDialog("資金が足りません"));
                                    }
                                    ReplaceMode(chip);
                                }
                            }
                        }
                    }
                    else if ((apdat_.IsPushSoftLabel(3)))
                    {
                        apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                        ChangeState(0);
                    }
                }
            }
            else if ((state_ == 7))
            {
                if ((frameCount == 0))
                {
                    // state_ 7 picks a room and updates the DLGID_TESTLIMIT popup's TextLayout in
                    // place, so that popup must exist. The guide text for guideRoomType_ is shown
                    // until the cursor rests on a type 0 chip, then the room's model name,
                    // building name and GetQuality(). guideRoomWait_ counts down and is zeroed by
                    // a cursor move, so the room text shows right after a move.
                    bool cursorMoved = MoveCursor();
                    game.MapChip chip = GetCursorChip();
                    object[] popupInfo = apdat_.GetPopupMessage(DLGID_TESTLIMIT);
                    bririlin.unity.ui.TextLayout tl = (bririlin.unity.ui.TextLayout)popupInfo[0];
                    guideRoomWait_--;
                    if ((cursorMoved))
                    {
                        guideRoomWait_ = 0;
                    }
                    if (chip == null || chip.GetModelType() != 0 || guideRoomWait_ > 0)
                    {
                        guideRoomText_ = GUIDE_ROOM_TEXT[guideRoomType_];
                    }
                    else
                    {
                        game.Building building = chip.GetBuilding();
                        int v = building.GetQuality();
                        guideRoomText_ = LT("<0> <1>  <co=3c64c8>品質</co> <2>", building.model_.name_ + "\t" + building.name_ + "\t" + v);
                    }
                    // SetText and Flush run only when the text has changed, so the layout is not
                    // rebuilt on every call.
                    if ((!guideRoomText_.Equals(tl.GetText())))
                    {
                        tl.SetText(guideRoomText_);
                        tl.Flush();
                    }
                    if ((canvas_.CheckKeyPulse(1 << 20)) && chip != null)
                    {
                        // Confirming a type 0 room with guideHuman_ set first refuses rooms still
                        // under construction. It then clears the room's reservation, removes home_
                        // from its occupants (those in state 4 or 5 are sent back through
                        // ReturnHome), gives the room to guideHuman_ and runs event 193. Without
                        // guideHuman_, an unreserved room gets inviteInvest_ and StartInvest runs.
                        // Both paths end with result_ 1 and the form moved down.
                        if (chip.GetModel().type_ == 0)
                        {
                            game.Building building = chip.GetBuilding();
                            if ((guideHuman_ != null))
                            {
                                if ((building.IsConstructing()))
                                {
                                    return Push(SubForm.MakeDialog("その船室は建築途中です"));
                                }
                                building.inviteInvestId_ = -1;
                                building.reserve_ = false;
                                for (int i = 0; i < building.humans_.Size(); i++)
                                {
                                    game.Human o = (game.Human)building.humans_.ElementAt(i);
                                    o.home_ = null;
                                    if (o.state_ == 4 || o.state_ == 5)
                                    {
                                        o.ReturnHome();
                                    }
                                }
                                guideHuman_.home_ = building;
                                apdat_.save_.ints[8] = guideHuman_.characterIndex_;
                                apdat_.ExecEvent(193, null, null);
                                building.map_.UpdateBuildingList(building);
                            }
                            else
                            {
                                if ((building.inviteInvestId_ != -1))
                                {
                                    return Push(SubForm.MakeDialog("既に招待客が予約されてます"));
                                }
                                building.inviteInvestId_ = inviteInvest_.id_;
                                apdat_.StartInvest(inviteInvest_);
                                building.map_.UpdateBuildingList(building);
                            }
                            apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                            ChangeState(0);
                            formMan_.MoveToDown(this);
                            result_ = 1;
                            return true;
                        }
                    }
                    else
                    {
                        if ((apdat_.IsPushSoftLabel(3)))
                        {
                            // Soft label 3 leaves room picking with result_ 0 and moves the form
                            // down.
                            apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                            ChangeState(0);
                            formMan_.MoveToDown(this);
                            result_ = 0;
                            return true;
                        }
                        if ((apdat_.IsPushSoftLabel(21)))
                        {
                            // Soft label 21 picks a room automatically. Rooms are sorted by
                            // GetQuality(), highest first, by a bubble sort that also swaps equal
                            // neighbours. The first finished room that is empty, or whose first
                            // occupant is not an invite guest, is chosen; failing that, any
                            // finished room. It is then taken over exactly as on a manual confirm.
                            game.Building[] rooms = apdat_.maps_[0].GetTypeMapChips(0);
                            if ((0 < rooms.Length))
                            {
                                // 品質でｿｰﾄ
                                for (int i = 0; i < rooms.Length - 1; i++)
                                {
                                    for (int j = rooms.Length - 1; j > i; j--)
                                    {
                                        if ((rooms[j - 1].GetQuality() <= rooms[j].GetQuality()))
                                        {
                                            game.Building buf = rooms[j];
                                            rooms[j] = rooms[j - 1];
                                            rooms[j - 1] = buf;
                                        }
                                    }
                                }
                                game.Building selectedRoom = null;
                                for (int i = 0; i < rooms.Length; i++)
                                {
                                    if (rooms[i].IsConstructing())
                                    {
                                        continue;
                                    }
                                    if ((rooms[i].humans_.Size() == 0))
                                    {
                                        selectedRoom = rooms[i];
                                    }
                                    else
                                    {
                                        game.Human h = (game.Human)rooms[i].humans_.FirstElement();
                                        if ((h.inviteInvest_ == -1))
                                        {
                                            selectedRoom = rooms[i];
                                        }
                                    }
                                    if ((selectedRoom != null))
                                    {
                                        break;
                                    }
                                }
                                if ((selectedRoom == null))
                                {
                                    for (int i = 0; i < rooms.Length; i++)
                                    {
                                        if (rooms[i].IsConstructing())
                                        {
                                            continue;
                                        }
                                        selectedRoom = rooms[i];
                                        break;
                                    }
                                }
                                if ((selectedRoom != null))
                                {
                                    selectedRoom.inviteInvestId_ = -1;
                                    selectedRoom.reserve_ = false;
                                    for (int i = 0; i < selectedRoom.humans_.Size(); i++)
                                    {
                                        game.Human o = (game.Human)selectedRoom.humans_.ElementAt(i);
                                        o.home_ = null;
                                        if (o.state_ == 4 || o.state_ == 5)
                                        {
                                            o.ReturnHome();
                                        }
                                    }
                                    guideHuman_.home_ = selectedRoom;
                                    apdat_.save_.ints[8] = guideHuman_.characterIndex_;
                                    apdat_.ExecEvent(193, null, null);
                                    apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                                    ChangeState(0);
                                    formMan_.MoveToDown(this);
                                    result_ = 1;
                                    selectedRoom.map_.UpdateBuildingList(selectedRoom);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // Shared soft labels on the frameCount 0 pass, unless an earlier branch returned.
            // Label 8 opens menu_ and label 7 opens SubForm 8. Label MINI_SIZE_W toggles
            // save_.ints[12] between 0 and 1; when it turns on, a yellow-frame hint is posted,
            // worded for states 1 and 2 or for the other states, and when it turns off the hint is
            // removed.
            if ((frameCount == 0))
            {
                if ((apdat_.IsPushSoftLabel(8)))
                {
                    return Push(menu_);
                }
                if ((apdat_.IsPushSoftLabel(7)))
                {
                    return Push(new SubForm(8));
                }
                if ((apdat_.IsPushSoftLabel(MINI_SIZE_W)))
                {
                    apdat_.save_.ints[12] = (apdat_.save_.ints[12] + 1) % 2;
                    if ((apdat_.save_.ints[12] == 1))
                    {
                        if (state_ == 1 || state_ == 2)
                        {
                            apdat_.AddPopupMessage(0, "建築出来る場所に黄枠を表示します", DLGID_TESTLIMIT, 10, 44);
                        }
                        else
                        {
                            apdat_.AddPopupMessage(0, "撤去出来る場所に黄枠を表示します", DLGID_TESTLIMIT, 10, 44);
                        }
                    }
                    else
                    {
                        apdat_.RemovePopupMessages(DLGID_TESTLIMIT);
                    }
                }
            }
            errLine_ = 23;
            // 汎用ﾎﾟｯﾌﾟｱｯﾌﾟﾒｯｾｰｼﾞの更新
            apdat_.UpdatePopupMessage();
            errLine_ = VIEW_Y;
            // Buildings in maps_[0].invalidBuildings_ with invalidAroundInfluence_ set recompute
            // their influence, newest first. An exception ends the loop and is only logged under
            // Config.PRINT. The list is emptied afterwards either way, so a building skipped by an
            // exception is not retried from this list.
            try
            {
                for (int i = apdat_.maps_[0].invalidBuildings_.Size() - 1; i >= 0; i--)
                {
                    game.Building building = (game.Building)apdat_.maps_[0].invalidBuildings_.ElementAt(i);
                    if ((building.invalidAroundInfluence_))
                    {
                        building.UpdateAroundInfluence(true);
                    }
                }
            }
            catch (System.Exception e)
            {
                if (bririlin.common.cfg.Config.PRINT)
                {
                    bririlin.unity.util.Log.Info(e);
                }
            }
            if ((0 < apdat_.maps_[0].invalidBuildings_.Size()))
            {
                apdat_.maps_[0].invalidBuildings_.RemoveAllElements();
            }
            return true;
        }
    }
}
