/*
 * Runs one frame of a sub form: base update, an optional redraw-only wait, key cleanup and
 * counters, a pending jingle, then a branch on type_ that handles input for that kind of screen.
 * The screens include selection lists, menus, talk text, event pages, config, manual, save,
 * paging, a countdown, the ending tally, the build grid and the building detail view. Child forms
 * are opened with Push, and their answers are read back on a later frame through dialog_ (or
 * result_ on the child) before new input is taken. Any branch may return early; otherwise the
 * frame ends in Update2.
 */
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;
using panel;
using main;
using data;
using game;

namespace form
{
/// <summary>
/// サブフォーム (システム画面 等)
/// </summary>
public partial class SubForm : MyFormBase
{
	/// <summary>
	/// UIの更新用メソッド
	/// </summary>
	//------------------------------------
	// フレーム処理
	//------------------------------------
	public override bool Update ()
	{
		// The base update runs every frame, before the wait countdown can return early.
		base.Update ();

		// fm is used only by the selection-list branch to pop this form.
		var fm=FormManager.GetInstance();

		untilActiveHide_=false;

		// While wait_ is positive, all forms are redrawn and input is ignored. With wait_ at 3,
		// the first two frames return true and the third decrements to 0 and falls through to
		// input handling.
		if (wait_>0)
		{
			formMan_.DrawAllForms();
			wait_--;
			if (wait_>0) return true;
		}

		// Counts how many of the four keys 0x010000, 0x020000, 0x040000 and 0x080000 are held.
		// With two or more held, the key buffer is cleared before any branch reads it.
		int pressedKeys = 0;
		if (canvas_.CheckKeyState(0x020000))
		{
			pressedKeys++;
		}

		if (canvas_.CheckKeyState(0x080000))
		{
			pressedKeys++;
		}
		if (canvas_.CheckKeyState(0x010000))
		{
			pressedKeys++;
		}
		if (canvas_.CheckKeyState(0x040000))
		{
			pressedKeys++;
		}
		if (pressedKeys>1)
		{
			canvas_.ClearKeyBuffer();
		}
		// The modulo makes loopCounter_ wrap to 0 when it reaches int.MaxValue instead of
		// overflowing.
		loopCounter_=(loopCounter_+1)%int.MaxValue;

		// jingle_ is a one-shot request: any value other than -1 is played once and then reset.
		if (jingle_!=-1) {
			apdat_.PlayJingle(jingle_);
		}
		jingle_=-1;
		// These two animations advance every frame, whatever type_ is.
		apdat_.resCom_.seb[0].Frame();
		apdat_.resCom_.seb[1].Frame();

		// Types 1 and 13 are a cyclic list over selectButtons_. Confirming copies select_ into
		// result_ before popping, so the parent reads the chosen index; soft label 3 pops without
		// touching result_.
		if (type_==1 || type_==13)
		{
			if (canvas_.CheckKeyRepeat(0x040000))
			{
				select_=(select_+1)%selectButtons_.Length;

			}
			else if (canvas_.CheckKeyRepeat(0x010000))
			{
				// Adding Length before the modulo keeps the index non-negative: with 4 buttons and
				// select_ 0, (0-1+4)%4 gives 3.
				select_=(select_-1+selectButtons_.Length)%selectButtons_.Length;

			}
			else if (canvas_.CheckKeyPulse(0x100000) || (Config.DEBUG_CMD && canvas_.CheckKeyState(0x40)))
			{
				result_=select_;
				fm.Pop();

			}
			else if (apdat_.IsPushSoftLabel(3))
			{
				//選択ウィジェットを閉じる
				fm.Pop();

			}
		}
		else if (type_==2)
		{
			// Type 2 is a menu. A dialog pushed earlier reports on the first frame this form is
			// active again; result -1 closes all menu forms.
			if (dialog_!=null)
			{
				int rs = dialog_.result_;
				dialog_ = null;
				if (rs==-1)
				{
					return apdat_.RemoveAllMenuForms();
				}
			}
			// FrameMenu gives null when nothing was chosen this frame; otherwise menu[0] is the
			// item id that selects the form to open.
			int[] menu = FrameMenu();
			if (menu!=null)
			{
				int i = menu[0];
				if (i==9)
				{
					Push(new SubForm(15));

				}
				else if (i==28)
				{
					Push(new SubForm(TYPE_COUNTRY_LIST));

				}
				else if (i==14)
				{
					Push(new SubForm(21));

				}
				else if (i==15)
				{
					Push(new SubForm(26));

				}
				else if (i==16)
				{
					//アイテムは持ってる?
					java.util.Vector ih = new java.util.Vector();
					// Item indices with positive stock are gathered; if there are none, a message
					// dialog opens instead of an empty list.
					for (int k=0; k<apdat_.itemData_.Length; k++)
					{
						if (apdat_.itemData_[k].stock_>0)
						{
							ih.AddElement(new java.lang.JInteger(k));
						}
					}
					if (ih.Size()==0)
					{
						return Push(MakeDialog("ｱｲﾃﾑを持っていません"));
					}
					int[] intAry = apdat_.IntegerVectorToIntAry(ih);
					SubForm itemList = new SubForm(24);
					itemList.list1_=intAry;
					Push(itemList);
				}
				else if (i==10)
				{
					// Types 3 and 4 open beside this menu, 81 to the right and 25 down per
					// selected row: with y_ 40 and select_ 2 the child gets y 91.
					return Push(new SubForm(3, x_+81, y_+25*select_+1));

				}
				else if (i==0)
				{
					return Push(new SubForm(4, x_+81, y_+25*select_+1));

				}
				
				// The branches that only Push also fall through to here, so RemoveAllMenuForms
				// runs after their new form is pushed.
				return apdat_.RemoveAllMenuForms();

			}
			else if (apdat_.IsPushSoftLabel(7))
			{
				// Soft label 7 is checked only on frames where no menu item was chosen.
				return Push(new SubForm(8));

			}
		}
		else if (type_==3)
		{
			// Type 3: a pending dialog pops this form only when answered 0. Any answer consumes
			// the dialog and ends the frame with false, which skips Update2.
			if (dialog_!=null)
			{
				//はいの時だけ戻る
				if (dialog_.result_==0)
				{
					Pop();
				}
				dialog_=null;
				return false;
			}
			int[] menu = FrameMenu();
			if (menu!=null)
			{
				// Ids without a branch here, and the branches that only Push, reach
				// RemoveAllMenuForms below.
				int i = menu[0];
				if (i==11)
				{
					Push(new SubForm(18));

				}
				else if (i==27)
				{
					Push(new SubForm(TYPE_CRUISE_PLAN));

				}
				else if (i==30)
				{
					//終了
					apdat_.frmGame_.ChangeState(9);
					// Id 30 sets the game form to state 9 and makes it current before popping this
					// form.
					formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
					return Pop();

				}
				else if (i==19)
				{
					Push(new SubForm(30));

				}
				else if (i==20)
				{
					Push(new SubForm(TYPE_LODGING_GROUP_LIST));

				}
				else if (i==21)
				{
					Push(new SubForm(TYPE_DICTIONARY));

				}
				else if (i==31)
				{
					//演目図鑑
					Push(new SubForm(TYPE_THEATER_DICTIONARY));

				}
				else if (i==29)
				{
					//人物図鑑
					java.util.Vector ki = new java.util.Vector();
					// Only characters with flag 0x000001 and state_ exactly 0x000002 are listed.
					// The list form opens even when the list is empty.
					for (int k=0; k<apdat_.characters_.Length; k++)
					{
						Character chara = apdat_.characters_[k];
						if (!chara.Check(0x000001))
						{
							continue;
						}
						if (chara.state_!=0x000002)
						{
							continue;
						}
						ki.AddElement(new java.lang.JInteger(k));
					}
					SubForm peopleList = new SubForm(TYPE_PEOPLE);
					peopleList.list1_=apdat_.IntegerVectorToIntAry(ki);
					Push(peopleList);
				}
				
				return apdat_.RemoveAllMenuForms();

			}
		}
		else if (type_==4)
		{
			// Type 4: answer 0 to dialog 0x63 opens AppData.SITE_URL, and answer 0 to any other
			// dialog removes every form. Other answers only clear dialog_, and menu handling
			// continues in the same frame.
			if (dialog_!=null)
			{
				if (dialog_.result_==0)
				{
					if (dialog_.dialogId_==0x63)
					{
						dialog_=null;
						Canvas.OpenBrowser(AppData.SITE_URL);

					}
					else
					{
						return formMan_.RemoveAllForms();
					}
				}
				dialog_=null;
			}
			int[] menu = FrameMenu();
			if (menu!=null)
			{
				int i = menu[0];
				if (i==1)
				{
					Push(new SubForm(8));

				}
				else if (i==2)
				{
					Push(new SubForm(6));

				}
				else if (i==3)
				{
					//マニュアル
					Push(new SubForm(7));
				}
				else if (i==4)
				{
					// In a trial build the high score item shows a talk form instead of RankForm.
					if (Config.TRIAL_VERSION)
					{
						return Push(MakeTalkForm(0, "ハイスコアは<br>正式版でご利用頂けます!!", (string)null));
					}
					else
					{
						Push(new RankForm());
					}
				}
				else if (i==5)
				{
					// When the SDK quit flag is set, quitting is left to TalkingDataGA and no
					// confirm dialog appears. Otherwise the dialog's answer is handled by the
					// dialog_ check at the top of this branch.
					if (GameDefines.B_NeedCallSDKQuit)
					{
						TalkingDataGA.DoSDKCallQuit ();
						return true;
					}
					dialog_=MakeDialog("ゲームを終了します", BUTTONSTR_HAI_IIE, 1);
					return Push(dialog_);
				}
				else if (i==17)
				{
					// Id 17 switches straight to the title form and skips RemoveAllMenuForms.
					return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
				}
				return apdat_.RemoveAllMenuForms();
			}
			else
			{
				// Soft label 10 is checked only when no menu item was chosen, and opens
				// GameDefines.URL_SITE.
				if (apdat_.IsPushSoftLabel(10))
				{
					Canvas.OpenBrowser(GameDefines.URL_SITE);
					return true;
				}
			}
		}
		else if (type_==14)
		{
			// Type 14: result_ is set before the confirm dialog opens, so if answer 0 pops this
			// form the parent sees 1 or 2. Option 6 pops at once with 0. Any other answer clears
			// dialog_ and the form stays.
			if (dialog_!=null)
			{
				if (dialog_.result_==0)
				{
					return Pop();
				}
				dialog_=null;
			}
			int[] menu = FrameMenu();
			if (menu!=null)
			{
				int i = menu[0];
				if (i==6)
				{
					result_=0;
					return Pop();

				}
				else if (i==7)
				{
					//今のセーブデータに上書きされます
					result_=1;
					dialog_=MakeDialog("今のセーブデータに\n上書きされます", BUTTONSTR_HAI_IIE, 1);
					return Push(dialog_);

				}
				else if (i==8)
				{
					//今のセーブデータは消えてしまいます
					result_=2;
					dialog_=MakeDialog("今のセーブデータは\n消えてしまいます", BUTTONSTR_HAI_IIE, 1);
					return Push(dialog_);

				}
			}
		}
		else if (type_==0)
		{
			// Type 0 shows talk text page by page, using the character at humanCharaIndex_.
			Character chara = apdat_.characters_[humanCharaIndex_];
			textLay_.Frame();
			apdat_.resCom_.seb[8].Frame();
			// A press while text is still appearing flushes it to the end; a press after it ends
			// moves to the next page.
			if (canvas_.CheckKeyPulse(0x100000) || (Config.DEBUG_CMD && canvas_.CheckKeyState(0x40)))
			{
				if (textLay_.IsEnd())
				{
					textIdx_++;
					if (textIdx_<textAry_.Length)
					{
						textLay_.SetText(textAry_[textIdx_]);
					}
					else
					{
						// When the pages run out, nextIndex_ -1 ends the talk. Any other value
						// loads the talk entry it names.
						if (nextIndex_==-1)
						{
							return Pop();
						}
						//次を有効にする
						string talk_ = AppData.talks_[nextIndex_];
						if (talkArg_!=null)
						{
							// talkArg_ is substituted before splitting, so replacement text can
							// affect the fields.
							talk_=StringUtil.Replace(talk_, talkArg_);
						}
						string[] talkAry = StringUtil.Split(talk_, "\t");
						int charaIdx = java.lang.JInteger.ParseInt(talkAry[0]);
						// A character index of -1 falls back to save_.ints[8], and to 0 if that is
						// -1 as well.
						if (charaIdx==-1)
						{
							charaIdx=apdat_.save_.ints[8];
						}
						if (charaIdx==-1)
						{
							charaIdx=0;
						}
						chara=apdat_.characters_[charaIdx];
						humanCharaIndex_=charaIdx;
						nextIndex_ = java.lang.JInteger.ParseInt(talkAry[1]);
						// The arrays are copied from field 2 onward, so textAry_ holds two fewer
						// entries than talkAry.
						textAry_=new string[talkAry.Length-2];
						java.lang.JSystem.Arraycopy(talkAry, 2, textAry_, 0, talkAry.Length-2);
						textIdx_=0;
						textLay_.SetText(textAry_[textIdx_]);
					}
				}
				else
				{
					//強制的に最後までいく
					textLay_.Flush();
				}
			}
		}
		else if (type_==5)
		{
			// Type 5 shows event pages. Input is ignored until frame_ reaches 17; the debug key
			// forces it there.
			if (Config.DEBUG_CMD && canvas_.CheckKeyState(0x40))
			{
				frame_=17;
			}
			if (frame_>=17)
			{
				apdat_.resCom_.seb[8].Frame();

				if (canvas_.CheckKeyPulse(0x100000) || (Config.DEBUG_CMD && canvas_.CheckKeyState(0x40)))
				{
					page_ ++;

					// A SetEvent exception pops the form instead of stopping the frame, and a
					// press past the last page pops as well.
					if (page_ < eventIds_.Length)
					{
						//安全のため
						try
						{
							SetEvent(page_);
						}catch (System.Exception e)
						{
							if (Config.PRINT){Log.Info(e);}
							return Pop();
						}
					}
					else
					{
						return Pop();
					}


				}
			}
		}
		else if (type_==17 || type_==29 || type_==TYPE_DIPLOMATIC_RELATIONS || type_ == TYPE_NEW_DANCE )
		{
			// These types share the frame_ gate of 17 and then close on a single press.
			if (Config.DEBUG_CMD && canvas_.CheckKeyState(0x40))
			{
				frame_=17;
			}
			if (frame_>=17)
			{
				apdat_.resCom_.seb[8].Frame();

				if (canvas_.CheckKeyPulse(0x100000) || (Config.DEBUG_CMD && canvas_.CheckKeyState(0x40)))
				{
					//終わる

					return Pop();
				}
			}
		}
		else if (type_==6)
		{
			// Type 6 is config; frame_ cycles 0 to 19. Keys 0x020000 and 0x080000 move select_
			// over CONFIG_NAMES, and CONFIG_CURRENCY is stepped over unless the language code is
			// ja-JP or en-US.
			frame_=(frame_+1)%20;
			if (canvas_.CheckKeyRepeat(0x020000))
			{
				select_=(select_-1+CONFIG_NAMES.Length)%CONFIG_NAMES.Length;
				if (Language.GetLanguageCode()!="ja-JP" && Language.GetLanguageCode()!="en-US" && select_==CONFIG_CURRENCY)
				{
					select_--;
				}
			}
			if (canvas_.CheckKeyRepeat(0x080000))
			{
				select_=(select_+1)%CONFIG_NAMES.Length;
				if (Language.GetLanguageCode()!="ja-JP" && Language.GetLanguageCode()!="en-US" && select_==CONFIG_CURRENCY)
				{
					select_++;
				}
			}

			// The stored value is turned into the value shown on screen. Reversed settings swap 0
			// and 1. For orientation, -1 shows as 0 and any other value shows as 1.
			int value = GetTouchValue(CONFIG_VALUES[select_], 0);
			if (CONFIG_VALUE_REVERSE[select_])
			{
				value=(value+1)%2;
			}
			if (select_==CONFIG_ORIENTATION)
			{
				if (value==-1)
				{
					value=0;
				}
				else
				{
					value=1;
				}
			}

			int tmpVal = value;
			// CONFIG_SPEED can change only when sysSave_.ints[11] is nonzero. Values cycle below
			// CONFIG_VALUE_MAX: with a maximum of 3 and value 0, key 0x010000 gives 2.
			if (select_!=CONFIG_SPEED || apdat_.sysSave_.ints[11]!=0){
				if (canvas_.CheckKeyRepeat(0x010000))
				{
					value=(value-1+CONFIG_VALUE_MAX[select_])%CONFIG_VALUE_MAX[select_];
				}
				if (canvas_.CheckKeyRepeat(0x040000))
				{
					value=(value+1)%CONFIG_VALUE_MAX[select_];
				}
			}
			// The value is written back only when it changed, and the mapping is undone first.
			// Orientation 0 is stored as -1, and 1 is stored as the app's current orientation.
			if (tmpVal!=value)
			{
				if (CONFIG_VALUE_REVERSE[select_])
				{
					value=(value+1)%2;
				}
				if (select_==CONFIG_ORIENTATION)
				{
					if (value==0)
					{
						value=-1;
					}
					else
					{
						value=app_.GetOrientation();
					}
				}
				SetTouchValue(CONFIG_VALUES[select_], value);
			}
			// Soft label 3 saves system data and then pops. A failed save is only logged, and only
			// when Config.PRINT is set; the form still closes.
			if (apdat_.IsPushSoftLabel(3))
			{
				//設定変更
				try
				{
					apdat_.SaveSystem();
				}catch (System.Exception e)
				{
					if (Config.PRINT){Log.Info(e);}
				}
				return Pop();
			}
		}
		else if (type_==7)
		{
			// Type 7 is the manual: a press or key 0x040000 moves to the next page, 0x010000 to
			// the previous one, wrapping both ways.
			frame_=(frame_+1)%20;
			frame2_=(frame2_+1)%int.MaxValue;
			int page = page_;
			if (canvas_.CheckKeyPulse(0x100000) || canvas_.CheckKeyRepeat(0x040000))
			{
				page_=(page_+1)%apdat_.manualTexts_.Length;

			}
			if (canvas_.CheckKeyRepeat(0x010000))
			{
				page_=(page_-1+apdat_.manualTexts_.Length)%apdat_.manualTexts_.Length;
			}
			// On a page change the text is replaced and flushed, so the whole page shows at once.
			if (page!=page_)
			{
				textLay_.SetText(apdat_.manualTexts_[page_]);
				textLay_.Flush();
			}
			if (apdat_.IsPushSoftLabel(3, 0x100000))
			{
				return Pop();
			}
		}
		else if (type_==8)
		{
			// Type 8 saves in steps. State 0 only moves to 1, so the save runs on the following
			// frame. State 1 sets text_ to success, or to the failure text with saveLine_ and the
			// exception. State 2 waits for soft label 3.
			if (saveState_==0)
			{
				saveState_=1;
			}
			else if (saveState_==1)
			{
				//セーブする状態
				try
				{
					//セーブする
					apdat_.SaveGame();
					text_="ゲームセーブ完了";
				}catch (System.Exception e)
				{
					if (Config.PRINT){Log.Info(e);}
					text_=MyFormBase.LT("セーブに失敗しました")+"【"+apdat_.saveLine_+"】"+e;
				}
				saveState_=2;
			}else if( saveState_ == 2 ) {
				if( apdat_.IsPushSoftLabel(3, 0x100000) ) {
					return Pop();
				}
			}
		}
		else if (type_==9)
		{
			// Type 9 pages through pagesNum_ pages: the two keys wrap both ways, but a press past
			// the last page pops instead of wrapping.
			frame_=(frame_+1)%20;
			if (canvas_.CheckKeyRepeat(0x010000))
			{
				page_=(page_-1+pagesNum_)%pagesNum_;
			}
			if (canvas_.CheckKeyRepeat(0x040000))
			{
				page_=(page_+1+pagesNum_)%pagesNum_;
			}
			if (canvas_.CheckKeyPulse(0x100000) || (Config.DEBUG_CMD && canvas_.CheckKeyState(0x40)))
			{
				page_++;

				if (page_ >= pagesNum_) {
					return Pop();
				}
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
		}
		else if (type_==10)
		{
			// Type 10 is a countdown: with value1_ at 30, the form pops on the 30th frame.
			value1_--;
			if (value1_<=0)
			{
				return Pop();
			}
		}
		else if (type_==11)
		{
			//エンド
			if (select_<POINT_PAGE[page_])
			{
				edEffectPoints_[select_]=AppData.ClampMax(edEffectPoints_[select_]+POINT_ADD[select_], edPoints_[select_]);
				if (edEffectPoints_[select_]>=edPoints_[select_] || canvas_.CheckKeyPulse(0x100000))
				{
					edEffectPoints_[select_]=edPoints_[select_];
					select_++;
				}
			}
			else
			{
				// After a page's entries finish, a press moves to the next page; reaching page 2
				// records results and closes.
				if (canvas_.CheckKeyPulse(0x100000))
				{
					page_++;
					if (page_>=2)
					{
						// ハイスコア更新処理
						int eventId = 104;
						if (apdat_.GetHighScore()<edPoints_[10])
						{
							apdat_.SetHighScore(edPoints_[10]);	
							//事前にセーブデータ名をシステムに記憶させる
							apdat_.sysSave_.strs[0]=apdat_.save_.strs[0];
							eventId=103;
						}
						apdat_.ExecEvent(eventId, apdat_.save_.strs[0]+"\t"+AppData.CommaSeparate(edPoints_[10]), null);

						//システムデータも保存
						Property system_ = apdat_.sysSave_;
						// Each system bins array is created on first use, sized to its table. Fan
						// values are only raised, so a lower value never overwrites a recorded
						// one.
						if (system_.bins[2].Length==0)
						{
							system_.bins[2]=new byte[apdat_.characters_.Length];
						}
						//ファン度が上がっているデータがあったら保存
						for (int i = 0; i<apdat_.characters_.Length; i++)
						{
							Character chara = apdat_.characters_[i];
							if (chara.CheckNormalCustomer() && system_.bins[2][i]<chara.fan_)
							{
								//上がってるなら記録
								system_.bins[2][i]=(byte) AppData.Clamp(chara.fan_, 0x00, 100);
							}
						}
						//ダンスアイテムのフラグが立っているデータがあったら保存
						if (system_.bins[5].Length==0)
						{
							system_.bins[5]=new byte[apdat_.itemData_.Length];
						}
						for (int i = 0; i<apdat_.itemData_.Length; i++)
						{
							// Items with state_ 1 and category_ 8 are flagged.
							if (apdat_.itemData_[i].state_==1 && apdat_.itemData_[i].category_==8)
							{
								apdat_.sysSave_.bins[5][i]=1;
							}
						}
						//チップデータで手に入るデータの場合は入手フラグにする
						if (system_.bins[4].Length==0)
						{
							system_.bins[4]=new byte[apdat_.chipModels_.Length];
						}
						//チップデータ（洋服・イベントダンス）のフラグが立っていたらフラグを立てる
						for (int i = 0; i<apdat_.chipModels_.Length; i++)
						{
							// Null chip models and those whose state_ is not 1 are skipped before
							// the index checks.
							if (apdat_.chipModels_[i]==null || apdat_.chipModels_[i].state_!=1)
							{
								continue;
							}
							if (i==138)
							{
								apdat_.sysSave_.bins[4][i]=1;
							}
							//イベントダンス
							if (i==TYPE_NEW_DANCE || i==67 || i==68)
							{
								apdat_.sysSave_.bins[4][i]=1;
							}
						}
						//おみせで一時購入できるカーペット
						for (int i = 0; i<AppData.SHOP_SALE_CARPET.Length; i++)
						{

							// Column 1 of each SHOP_SALE_CARPET row is a chip model index.
							if (apdat_.chipModels_[AppData.SHOP_SALE_CARPET[i][1]].state_==1)
							{
								apdat_.sysSave_.bins[4][AppData.SHOP_SALE_CARPET[i][1]]=1;
							}
						}
						//国王と友達になったかどうかを記録しておく
						if (system_.bins[3].Length==0)
						{
							system_.bins[3]=new byte[apdat_.countryData_.Length];
						}
						for (int i = 0; i<apdat_.countryData_.Length; i++)
						{
							// Countries with kingSatisfaction_ set are flagged.
							if (apdat_.countryData_[i].kingSatisfaction_)
							{
								apdat_.sysSave_.bins[3][i]=1;
							}
						}
						//クリア時の最高ポイントを更新する
						if (apdat_.clearPoints_[apdat_.save_.ints[79]]<edPoints_[10])
						{
							apdat_.clearPoints_[apdat_.save_.ints[79]]=edPoints_[10];
						}
						//システム
						apdat_.SaveSystem();


						//終わり
						return Pop();
					}
				}
			}

		}
		else if (type_==15)
		{
			// Type 15 is the build grid of two columns: even select_ is the left column, odd the
			// right, and the row is select_/2. Input starts once frame_ reaches 3.
			formMan_.DrawAllForms();
			if (frame_>=3)
			{
				// maxIdx is the larger of 5 and the list's last index, then made odd so the last
				// row is full: 7 entries (last index 6) give 7.
				int maxIdx = 5;
				if (buildList_[buildCategory_].Length-1>maxIdx)
				{
					maxIdx=buildList_[buildCategory_].Length-1;
				}
				if (maxIdx%2==0)
				{
					//奇数にする
					maxIdx++;
				}
				int bc = buildCategory_;
				int s = select_;
				int moveC = 0;
				// At the top row, this key wraps to the bottom row in the same column: with maxIdx
				// 7 and select_ 0, 7 is odd, so it becomes 6.
				if (canvas_.CheckKeyRepeat(0x020000))
				{
					//うえ
					if (select_-2>=0)
					{
						select_-=2;

					}
					else{
						int b = select_%2;
						select_=maxIdx;
						if (select_%2!=b)
						{
							select_=AppData.ClampMin(select_-1, 0);
						}
					}
				}
				// At the bottom row, this key wraps to the top row in the same column: with
				// select_ 7, it becomes 0, then 1.
				if (canvas_.CheckKeyRepeat(0x080000))
				{
					//した
					if (select_+2<=maxIdx)
					{
						select_+=2;

					}
					else
					{
						int b = select_%2;
						select_=0;
						if (select_%2!=b)
						{
							select_=AppData.ClampMax(select_+1, maxIdx);
						}
					}
				}
				// In the right column, key 0x010000 moves left; in the left column, it switches to
				// the previous category. Key 0x040000 works the same way in mirror.
				if (canvas_.CheckKeyRepeat(0x010000))
				{
					//ひだり (左端なら前のカテゴリ)
					if (select_%2==1)
					{
						select_--;
					}
					else
					{
						moveC=-1;
					}
				}
				if (canvas_.CheckKeyRepeat(0x040000))
				{
					//みぎ (右端なら次のカテゴリ)
					if (select_%2==0)
					{
						select_++;
					}
					else
					{
						moveC=+1;
					}
				}
				// The three categories wrap around, and scrolling resets. Going back lands on
				// index 1 (the right column); going forward lands on index 0.
				if (moveC!=0)
				{
					buildCategory_=(buildCategory_+moveC+3)%3;
					scrollValue_=0;	//表示位置スクロール
					select_=0;
					if (moveC==-1)
					{
						select_++;

					}
				}

				// Soft labels are refreshed only when the category or selection changed. Models
				// with flag 16 or type_ 1 get label 15 in the first slot, which the detail check
				// below responds to.
				if (bc!=buildCategory_ || s!=select_)
				{
					int[][] list = buildList_[buildCategory_];
					int[] data = null;
					if (select_<list.Length)
					{
						data=list[select_];
					}
					if (data!=null && data[0]>=0)
					{
						if (apdat_.chipModels_[data[1]].Check(16) || apdat_.chipModels_[data[1]].type_==1)
						{
							SetSoftLabel(AppData.softLabels_[15], AppData.softLabels_[configData_[type_][1]], null, null);

						}
						else
						{
							SetSoftLabel(AppData.softLabels_[configData_[type_][0]], AppData.softLabels_[configData_[type_][1]], null, null);

						}

					}
					else
					{
						SetSoftLabel(AppData.softLabels_[configData_[type_][0]], AppData.softLabels_[configData_[type_][1]], null, null);

					}

				}

				//スクロール処理
				int row = (select_)/2;
				if (row>=scrollValue_+3)
				{
					scrollValue_=row-2;

				}
				if (row<scrollValue_)
				{
					scrollValue_=row;
				}

				// A press on an entry acts by data[0]: -1 destroys, -2 replaces, anything else
				// builds chip model data[1]. The form switches to the game only when the mode call
				// returns true.
				if (canvas_.CheckKeyPulse(0x100000))
				{
					//建てる or　撤去 or 取り替え
					if (select_<buildList_[buildCategory_].Length)
					{
						int[] list = buildList_[buildCategory_][select_];
						if (list[0]==-1)
						{
							//撤去する
							if (apdat_.frmGame_.DestructMode())
							{
								return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
							}
						}
						else if (list[0]==-2)
						{
							//取り替える
							if (apdat_.frmGame_.ReplaceMode(null))
							{
								return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
							}
						}
						else
						{
							//建てる
							ChipModel mm =apdat_.chipModels_[list[1]];
							int price = mm.price_;
							// Price is checked against save_.lngs[0]; a price of 0 or less always
							// passes.
							if (mm.Check(TYPE_LODGING_GROUP_LIST) && apdat_.haveChipModels_[mm.id_]<=0)
							{
								return Push(MakeDialog("これ以上建てられません\n既存の建物を撤去してください"));
							}
							if (price>0 && price>apdat_.save_.lngs[0])
							{
								//お金が足りない
								return Push(MakeDialog("資金が足りません"));
							}
							// The first-time hints are gated by bits 0x100 and 0x200 of
							// save_.ints[6]. Each bit is set after its hint, so each hint shows
							// once per save.
							if (apdat_.frmGame_.BuildMode(list[1], true))
							{
								apdat_.frmGame_.buildEffectWait_=0;
								formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
								if (apdat_.frmGame_.state_==1 && !BitUtil.Check(apdat_.save_.ints[6], 0x100))
								{
									//メッセージ
									Push(MakeTalkForm(0, "画面をスクロールしながら建てる場所を選びます。建物をタッチしながら動かせば細かい調整もできます。", ""));
									apdat_.save_.ints[6] |= 0x100;
								}
								else if (apdat_.frmGame_.state_==2 && !BitUtil.Check(apdat_.save_.ints[6], 0x200))
								{
									//メッセージ
									Push(MakeTalkForm(0, "これから廊下を敷きます!!<br>敷き始めたい場所をタッチで決めると、そのままドラッグで廊下を伸ばせます。", ""));
									apdat_.save_.ints[6] |= 0x200;
								}
								return true;
							}
						}
					}

				}
				else if (apdat_.IsPushSoftLabel(15))
				{
					// The detail key opens type 16 only for non -1 entries whose model has flag 16
					// or type_ 1.
					int[][] list = buildList_[buildCategory_];
					int[] data = null;
					if (select_<list.Length)
					{
						data=list[select_];
					}
					if (data!=null && data[0]!=-1)
					{
						if (apdat_.chipModels_[data[1]].Check(16) || apdat_.chipModels_[data[1]].type_==1)
						{
							//建築詳細へ
							SubForm detail = new SubForm(16);
							detail.chipModel_=apdat_.chipModels_[buildList_[buildCategory_][select_][1]];
							return Push(detail);

						}
					}
				}

			}
			// Soft label 3 closes the grid even before frame_ reaches 3.
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
		}
		else if (type_==16)
		{
			//建築詳細
			if (dialog_!=null)
			{
				// The finally clears dialog_ on every path, returns included. Answer 0 on dance
				// page type 2 first resets other theaters in modelTable_[138] using item v to
				// GetDanceItem(0). Then v is set on the target. On other pages, any answer but -1
				// pops.
				try
				{
					int pageT = buildInfoPages_[page_];
					if (pageT==2 && dialog_.result_==0)
					{
						//ダンス演目
						Building target = mapchip_.GetBuilding();

						int v = list1_[select_];
						int dance = apdat_.itemData_[v].data_[0][0];
						if (dance!=0)
						{
							//ダンス演目は上限が1に決まっているため、同じ演目のものを初期化する
							java.util.Vector buildings = apdat_.maps_[0].modelTable_[138];
							for (int i = 0; i < buildings.Size(); i++)
							{
								Building building_ = (Building) buildings.ElementAt(i);
								if (building_.specialSetting_==v)
								{
									building_.specialSetting_=apdat_.GetDanceItem(0);
									building_.UpdateAttraction(false);
									building_.UpdateAffinity(false);
								}
							}
						}

						target.specialSetting_=v;
						target.UpdateAttraction(false);
						target.UpdateAffinity(false);
						//選択に戻る
						mode_ = 0;
					}
					else{
						if (dialog_.result_!=-1)
						{
							return Pop();
						}
					}
				}
				finally
				{
					dialog_=null;
				}
			}
			frame_=(frame_+1)%20;

			//建てられているモデルの場合はmapchipから建物を取る
			Building building = null;
			// mapchip_ is set only for a building already placed. Otherwise building stays null,
			// and renaming and item changes are unavailable.
			if (mapchip_!=null)
			{
				building=mapchip_.GetBuilding();
			}

			//情報を持っているかどうか
			bool hasInfo = chipModel_.Check(0x4000);
			// Only models with flag 0x4000 have info pages. Paging is locked while page type 2 is
			// in selection mode.
			if (hasInfo)
			{
				//表示情報を切り替え
				int p = page_;
				if (buildInfoPages_[page_]!=2 || mode_==0)
				{
					//ダンスシアターの演目選択中は除外
					if (canvas_.CheckKeyRepeat(0x010000))
					{
						page_=(page_-1+buildInfoPages_.Length)%buildInfoPages_.Length;

					}
					if (canvas_.CheckKeyRepeat(0x040000))
					{
						page_=(page_+1)%buildInfoPages_.Length;
					
					}
					// On a page change, the first soft label follows the page type, and scroll and
					// selection reset. Page type 5 rebuilds list1_ from 0x10 items that this model
					// uses.
					if (p!=page_)
					{
						//ページ変更時
						int pageType = buildInfoPages_[page_];
						if (pageType==0 && mapchip_!=null)
						{
							SetSoftLabel(AppData.softLabels_[14], AppData.softLabels_[configData_[type_][1]], null, null);

						}
						else if (pageType==3)
						{
							SetSoftLabel(AppData.softLabels_[16], AppData.softLabels_[configData_[type_][1]], null, null);

						}
						else if (pageType==2)
						{
							SetSoftLabel(AppData.softLabels_[16], AppData.softLabels_[configData_[type_][1]], null, null);

						}
						else
						{
							SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[configData_[type_][1]], null, null);
						}
						//ページが変わったら初期化
						scrollValue_=0;	//表示位置スクロール
						select_=0;

						//アイテムのリストを作る
						if (buildInfoPages_[page_]==5)
						{
							java.util.Vector owned = new java.util.Vector();
							for (int i = 0; i<apdat_.itemData_.Length; i++)
							{
								ItemData item = apdat_.itemData_[i];
								//使っているアイテムならリストに入れる
								if (item.Check(0x10) && chipModel_.itemUseNum_[item.id_]>0)
								{
									owned.AddElement(new java.lang.JInteger(i));
								}
							}
							list1_ = apdat_.IntegerVectorToIntAry(owned);
						}
					}
				}
				int t = buildInfoPages_[page_];
				// On page type 0, scrolling wraps over ary3_. A press on a placed building lists
				// owned 0x10 items in form 25, kept in dialog_ so its answer is handled above.
				if (t==0)
				{
					//基本情報
					if (canvas_.CheckKeyRepeat(0x020000))
					{
						//上
						scrollValue_=(scrollValue_-1+ary3_.Size())%ary3_.Size();
					}
					else if (canvas_.CheckKeyRepeat(0x080000))
					{
						//下
						scrollValue_=(scrollValue_+1)%ary3_.Size();
					}
					//建物時しか変更できない
					if (canvas_.CheckKeyPulse(0x100000) && mapchip_!=null)
					{
						java.util.Vector uniques = new java.util.Vector();
						for (int i = 0; i<apdat_.itemData_.Length; i++)
						{
							if (apdat_.itemData_[i].stock_>0 && apdat_.itemData_[i].Check(0x10))
							{
								uniques.AddElement(new java.lang.JInteger(i));
							}
						}
						if (uniques.Size()==0)
						{
							//持ってない時
							return Push(MakeDialog("ｱｲﾃﾑを持っていません"));
						}
						int[] list = apdat_.IntegerVectorToIntAry(uniques);
						dialog_ = new SubForm(25);
						dialog_.list1_=list;
						dialog_.mapchip_=mapchip_;
						dialog_.chipModel_=chipModel_;
						return Push(dialog_);
					}
				}
				else if (t==4)
				{
					if (canvas_.CheckKeyRepeat(0x020000))
					{
						// The clamp keeps six list rows filled: with 10 rows, scrollValue_ stays
						// in 0..4. The item list below uses seven rows.
						scrollValue_=AppData.Clamp(scrollValue_-1, 0, ary1_.Size()-6 //固定リスト行
							);
					}
					else if (canvas_.CheckKeyRepeat(0x080000))
					{
						scrollValue_=AppData.Clamp(scrollValue_+1, 0, ary1_.Size()-6 //固定リスト行
							);
					}
				}
				else if (t==5)
				{
					//リスト
					if (canvas_.CheckKeyRepeat(0x020000))
					{
						scrollValue_=AppData.Clamp(scrollValue_-1, 0, list1_.Length-7);
					}
					else if (canvas_.CheckKeyRepeat(0x080000))
					{
						scrollValue_=AppData.Clamp(scrollValue_+1, 0, list1_.Length-7);
					}
				}
				else if (t==2)
				{
					//ダンス演目
					if (mode_==0)
					{
						//情報ページで表示
						if (canvas_.CheckKeyPulse(0x100000))
						{
							//選択する処理
							java.util.Vector list = new java.util.Vector();
							// Items with state_ 0 are left out, and select_ lands on the current
							// setting. It then steps once, or twice to skip -1: with list {-1,5,9}
							// and current 9, it goes 2 → 0 → 1.
							for (int i = 0; i<chipModel_.specialSettingItems_.Length; i++)
							{
								ItemData item = apdat_.itemData_[chipModel_.specialSettingItems_[i]];
								if (item.state_==0)
								{
									continue;
								}
								if (building.specialSetting_==item.id_)
								{
									select_=list.Size();
								}
								list.AddElement(new java.lang.JInteger(item.id_));
							}

							list1_ = apdat_.IntegerVectorToIntAry(list);
							select_=(select_+1)%list1_.Length;
							if (list1_[select_]==-1)
							{
								//なしを外す
								select_=(select_+1)%list1_.Length;
							}
							mode_=1;
						}
					}
					else if (mode_==1)
					{
						//選択モードで表示
						if (canvas_.CheckKeyRepeat(0x010000))
						{
							//上
							select_=(select_-1+list1_.Length)%list1_.Length;
						}
						// In selection mode, keys 0x010000 and 0x040000 cycle the list, soft label
						// 3 cancels, and a press applies the choice.
						if (canvas_.CheckKeyRepeat(0x040000))
						{
							//下
							select_=(select_+1)%list1_.Length;
						}
						if (apdat_.IsPushSoftLabel(3))
						{
							//設定状態にもどす
							mode_=0;
						}
						else if (canvas_.CheckKeyPulse(0x100000))
						{
							//変更
							int select = -1;
							// An entry of -1 becomes select -1. The lookup of itemData_[select]
							// below is skipped for -1.
							if (list1_[select_]!=-1)
							{
								select=list1_[select_];

							}
							// Choosing the current setting changes nothing. -1, or an item whose
							// data_[0][0] is 0, is applied at once. A dance item used by another
							// theater asks for confirmation, handled at the top of this branch.
							if (select==building.specialSetting_)
							{
								//変更をやめる
								mode_=0;
							}
							else if (select==-1 || apdat_.itemData_[select].data_[0][0]==0)
							{
								building.specialSetting_=select;
								building.UpdateAttraction(false);
								building.UpdateAffinity(false);
								mode_=0;
							}
							else
							{
								//ダンス演目は同じ演目を設定できないようにする
								bool flag = false;
								java.util.Vector buildings = apdat_.maps_[0].modelTable_[138];
								for (int i = 0; i < buildings.Size(); i++)
								{
									Building building_ = (Building) buildings.ElementAt(i);
									if (!ReferenceEquals(building_, building) && building_.specialSetting_==select)
									{
										flag=true;
									}
								}
								if (flag)
								{
									dialog_=MakeDialog("他のｼｱﾀｰでの演目を解除し、\nこのｼｱﾀｰに設定します", BUTTONSTR_HAI_IIE);
									return Push(dialog_);
								}
								building.specialSetting_=select;
								building.UpdateAttraction(false);
								building.UpdateAffinity(false);
								mode_=0;

							}

						}
					}
				}
				else if (t==3)
				{
					if (canvas_.CheckKeyRepeat(0x020000))
					{
						//上
						scrollValue_=(scrollValue_-1+ary2_.Size())%ary2_.Size();
					}
					else if (canvas_.CheckKeyRepeat(0x080000))
					{
						//下
						scrollValue_=(scrollValue_+1)%ary2_.Size();
					}
				}
			}
			//ネームは情報に関わらず編集できる(名前があるのは建物だけ)
			if (building != null && apdat_.IsPushSoftLabel(14))
			{
				// The callback runs later with the entered name. Null or unchanged names are
				// ignored. If attraction_ is at least save_.ints[TYPE_LODGING_LIST], it is
				// recorded there along with the name in save_.strs[5].
				MainPanel mainPanel=new MainPanel("施設の名前変更", building.name_,10);
				mainPanel.Show(canvas_,delegate(string name) { 
					
					if(name!=null && !building.name_.Equals(name)){//同じ名前は処理しない
						building.name_=name;
						building.isNameChange_=true;
						
						//評価が記録以上なら、施設名も記録する
						if(apdat_.save_.ints[TYPE_LODGING_LIST]<=building.attraction_){
							apdat_.save_.ints[TYPE_LODGING_LIST]=building.attraction_;
							apdat_.save_.strs[5]=building.name_;
						}
					}
				}
				);
				// Returning true here skips Update2 for this frame.
				return true;
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				//戻る
				return Pop();

			}
			else if (apdat_.IsPushSoftLabel(16))
			{
				// Soft label 16 opens the theater dictionary on page type 2, and the bonus
				// dictionary on other pages.
				if (buildInfoPages_[page_]==2)
				{
					//演目図鑑へ行く
					SubForm theaterDictionary = new SubForm(TYPE_THEATER_DICTIONARY);
					
					Push(theaterDictionary);

				}
				else
				{
					java.util.Vector list = new java.util.Vector();
					// Bonuses with type_ 1 and nonzero state_ are listed when this model is in
					// facilities_, or, with flag 0x1, is the first column of an aroundFacility_
					// row.
					for (int i = 0; i<apdat_.bonusData_.Length; i++)
					{
						BonusData bonus = apdat_.bonusData_[i];
						if (bonus.type_!=1 || bonus.state_==0)
						{
							continue;
						}
						//メイン文化施設
						bool flag_ =!(AppData.SearchInteger(bonus.facilities_, chipModel_.id_)==-1);
						if (!flag_ && bonus.Check(0x1))
						{
							//周辺施設ならこっち
							for (int j = 0; j<bonus.aroundFacility_.Length && !flag_; j++)
							{
								if (bonus.aroundFacility_[j][0]==chipModel_.id_)
								{
									flag_=true;
								}
							}
						}
						if (flag_)
						{
							list.AddElement(new java.lang.JInteger(i));
						}
					}
					if (list.Size()==0)
					{
						//見つからなかった
						return Push(MakeDialog("この施設の組み合わせは\n一つも見つかっていません"));
					}
					// The dictionary opens at this model's position in the first matched bonus, or
					// at 0 if the match came only from around facilities; value1_ carries that
					// index.
					BonusData bd = apdat_.bonusData_[((java.lang.JInteger)list.FirstElement()).IntValue()];
					int idx = 0;
					for (int i = 0; i<bd.facilities_.Length; i++)
					{
						if (bd.facilities_[i]==chipModel_.id_)
						{
							//表示開始位置はこの施設のもの
							idx=i;
							break;
						}
					}
					SubForm bonusDictionary = new SubForm(TYPE_DICTIONARY);
					
					bonusDictionary.list1_=apdat_.IntegerVectorToIntAry(list);
					
					bonusDictionary.value1_=idx;
					Push(bonusDictionary);
				}
			}
		}

		// Update2 runs only when no branch returned earlier.
		return Update2();
	}
}
}
