using bririlin.unity.util;

namespace data
{
	using main;
	using java.io;
	using java.lang;

	/// <summary>
	/// 投資情報のコアデータクラス
	/// </summary>
	public class InvestData : BaseData
	{
		/// <summary>
		/// 投資情報が未発見
		/// </summary>
		public const int STATE_UNFINDED = 0;

		/// <summary>
		/// 投資情報は発見済みだがまだ開始していない
		/// </summary>
		public const int STATE_FINDED = 1;

		/// <summary>
		/// 開発中
		/// </summary>
		public const int STATE_DEVELOP = 2;

		/// <summary>
		/// 開発完了
		/// </summary>
		public const int STATE_COMPLETE = 3;

		/// <summary>
		/// 開発の成否が決まった
		/// </summary>
		public const int STATE_EXECUTE = 4;
		/// <summary>
		/// 通常投資
		/// </summary>
		public const int TYPE_NORMAL = 0;

		/// <summary>
		/// 招致投資
		/// </summary>
		public const int TYPE_INVITE = 1;

		/// <summary>
		/// 建造投資
		/// </summary>
		public const int TYPE_SHIPBUILDING = 2;

		/// <summary>
		/// 産業投資
		/// </summary>
		public const int TYPE_INDUSTRY = 3;
		/// <summary>
		/// 招致投資：個人客
		/// </summary>
		public const int INVITETYPE_INDIVIDUAL = 0;

		/// <summary>
		/// 招致投資：収録団体客
		/// </summary>
		public const int INVITETYPE_RECORDING = 1;
		/// <summary>
		/// 投資費用は更新しないポリシー
		/// </summary>
		public const int UPDATE_NONE = 0;

		/// <summary>
		/// 毎回更新
		/// </summary>
		public const int UPDATE_EVERY = 1;

		/// <summary>
		/// 三ヶ月おきに更新
		/// </summary>
		public const int UPDATE_3MONTH = 2;

		/// <summary>
		/// 名前
		/// </summary>
		public string name_;

		/// <summary>
		/// アイコン
		/// </summary>
		public int icon_;

		/// <summary>
		/// 投資タイプ
		/// </summary>
		public int type_;

		/// <summary>
		/// 招致投資のタイプ
		/// </summary>
		public int inviteType_;

		/// <summary>
		/// 基準となるコスト
		/// </summary>
		int baseCost_;

		/// <summary>
		/// コストアップ要素の識別名
		/// </summary>
		public int costUpType_;

		/// <summary>
		/// 完成目安時間の最大値の初期値
		/// </summary>
		public int firstDevelopTimeMax_;

		/// <summary>
		/// 強制完成イベントの時間（日）
		/// </summary>
		public int finishTime_;

		/// <summary>
		/// 内容更新の間隔の種類
		/// </summary>
		public int updateInterval_;

		/// <summary>
		/// 同じ案件が再び現れる間隔（日数）
		/// </summary>
		public int reAppearInterval_;

		/// <summary>
		/// 同じ案件が再び現れる最大回数
		/// </summary>
		public int reAppearCountMax_;

		/// <summary>
		/// 発生条件のスクリプトデータ
		/// </summary>
		public int[][] termsScript_;

		/// <summary>
		/// 調査イベントのスクリプトデータ
		/// </summary>
		public int[][] findScript_;

		/// <summary>
		/// 投資実行イベントのスクリプトデータ
		/// </summary>
		public int[][] investScript_;

		/// <summary>
		/// 完成イベントのスクリプトデータ
		/// </summary>
		public int[][] finishScript_;

		/// <summary>
		/// 招致の対象キャラクター
		/// </summary>
		public int inviteChara_;

		/// <summary>
		/// 成功イベントのスクリプトデータ
		/// </summary>
		public int[][] successScript_;

		/// <summary>
		/// 失敗イベントのスクリプトデータ
		/// </summary>
		public int[][] failureScript_;

		/// <summary>
		/// 投資情報提供者
		/// </summary>
		public int client_;

		/// <summary>
		/// 案件の説明文
		/// </summary>
		public string explain_;

		/// <summary>
		/// 案件発見時の案内会話
		/// </summary>
		public string findTalkText_;

		/// <summary>
		/// 投資実施時の案内会話
		/// </summary>
		public string investTalkText_;

		/// <summary>
		/// 開発完了の報告会話
		/// </summary>
		public string finishTalkText_;

		/// <summary>
		/// 成功時の報告会話
		/// </summary>
		public string successTalkText_;

		/// <summary>
		/// 失敗時の報告会話
		/// </summary>
		public string failureTalkText_;

		/// <summary>
		/// 投資の必要コスト
		/// </summary>
		public int cost_;

		/// <summary>
		/// 完成目安時間の最大値
		/// </summary>
		public int developTimeMax_;

		/// <summary>
		/// 開発の経過時間
		/// </summary>
		public int developTime_;

		/// <summary>
		/// 現われるまでの残り時間（日）
		/// </summary>
		public int reAppearTime_;

		/// <summary>
		/// 現われた回数
		/// </summary>
		public int reAppearCount_;

		/// <summary>
		/// 実施済みの回数
		/// </summary>
		public int executeCount_;

		/// <summary>
		/// 出現したフラグ状態（日付が変われば false になる）
		/// </summary>
		public bool new_;

		/// <summary>
		/// 状態:未発見/発見された/開発中/完成した
		/// </summary>
		public int state_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="no"></param>
		/// <param name="src"></param>
		public InvestData(int no, string src)
		{
			Load(no, src);
		}

		/// <summary>
		/// バイナリファイルからのロード
		/// </summary>
		/// <param name="no"></param>
		/// <param name="src"></param>
		public void Load(int no, string src)
		{
			id_ = no;

			int at = 0;

			string[] ss = StringUtil.Split(src, "\t");

			name_ = ss[at++];
			icon_ = JInteger.ParseInt(ss[at++]);
			type_ = JInteger.ParseInt(ss[at++]);
			inviteType_ = JInteger.ParseInt(ss[at++]);
			baseCost_ = JInteger.ParseInt(ss[at++]);
			costUpType_ = JInteger.ParseInt(ss[at++]);
			// The file stores days and the field holds seconds; for example, 3 days becomes
			// 259200.
			firstDevelopTimeMax_ = JInteger.ParseInt(ss[at++]) * 86400;
			finishTime_ = JInteger.ParseInt(ss[at++]);
			updateInterval_ = JInteger.ParseInt(ss[at++]);
			reAppearInterval_ = JInteger.ParseInt(ss[at++]);
			reAppearCountMax_ = JInteger.ParseInt(ss[at++]);
			termsScript_ = EventData.ReadScript(ss[at++]);
			findScript_ = EventData.ReadScript(ss[at++]);
			investScript_ = EventData.ReadScript(ss[at++]);
			finishScript_ = EventData.ReadScript(ss[at++]);
			inviteChara_ = JInteger.ParseInt(ss[at++]);
			successScript_ = EventData.ReadScript(ss[at++]);
			failureScript_ = EventData.ReadScript(ss[at++]);
			client_ = JInteger.ParseInt(ss[at++]);
			explain_ = ss[at++];
			// Five pairs of emotion and talk columns, in the order find, invest, finish, success,
			// failure; each one becomes an "emotion\t-1\tline..." record.
			string[] text = new string[5];
			for (int j = 0; j < text.Length; j++)
			{
				int emotion = JInteger.ParseInt(ss[at++]);
				string[] talk = StringUtil.Split(ss[at++], "|");
				// An entry left null means no talk, which CheckFinishTalk tests for the finish
				// text.
				if (talk.Length > 0)
				{
					text[j] = JString.ValueOf(emotion) + "\t-1";
					for (int k = 0; k < talk.Length; k++)
					{
						text[j] += "\t" + talk[k];
					}
				}
			}
			findTalkText_ = text[0];
			investTalkText_ = text[1];
			finishTalkText_ = text[2];
			successTalkText_ = text[3];
			failureTalkText_ = text[4];
			flag_ = JInteger.ParseInt(ss[at++]);

			developTime_ = 0;
		}

		/// <summary>
		/// ニューゲーム用処理
		/// </summary>
		public void NewGame()
		{
			state_ = STATE_UNFINDED;
			new_ = false;
			developTimeMax_ = firstDevelopTimeMax_;
			developTime_ = 0;
			reAppearTime_ = 0;
			reAppearCount_ = 0;
			executeCount_ = 0;
			cost_ = baseCost_;
		}

		/// <summary>
		/// 状態の復帰
		/// </summary>
		/// <param name="stream"></param>
		public void Deserialize(InputStream stream)
		{
			// The read order must match Serialize exactly; baseCost_ and the other loaded columns
			// are not saved and come from the data file.
			cost_ = StreamUtil.ReadInt(stream);
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			developTimeMax_ = StreamUtil.ReadInt(stream);
			developTime_ = StreamUtil.ReadInt(stream);
			reAppearTime_ = StreamUtil.ReadInt(stream);
			reAppearCount_ = StreamUtil.ReadInt(stream);
			executeCount_ = StreamUtil.ReadInt(stream);
		}

		/// <summary>
		/// 状態のセーブ
		/// </summary>
		/// <param name="os"></param>
		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, cost_);
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteInt(os, developTimeMax_);
			StreamUtil.WriteInt(os, developTime_);
			StreamUtil.WriteInt(os, reAppearTime_);
			StreamUtil.WriteInt(os, reAppearCount_);
			StreamUtil.WriteInt(os, executeCount_);
		}

		/// <summary>
		/// 状態の設定
		/// </summary>
		/// <param name="state"></param>
		public void ChangeState(int state)
		{
			// new_ is set only on the first discovery; reappearances with reAppearCount_ above
			// zero don't mark it new.
			if (state_ != STATE_FINDED && state == STATE_FINDED && reAppearCount_ == 0)
			{
				// 初めて発見した
				new_ = true;
			}

			// 費用を再計算
			if (state == STATE_FINDED)
			{
				AppData ad = AppData.GetInstance();

				cost_ = baseCost_;

				int n = 0;
				// Counts every discovered investment sharing this cost type, including this one if
				// it is already past unfound; -1 disables scaling.
				if (costUpType_ != -1)
				{
					for (int i = 0; i < ad.investData_.Length; i++)
					{
						InvestData d = ad.investData_[i];
						if (d.state_ != STATE_UNFINDED && d.costUpType_ == costUpType_)
						{
							n++;
						}
					}
				}

				if (costUpType_ == 0)
				{
					// Adds a step bonus for every four similar projects. For example, n = 5 gives
					// 60000 + 6000 = 66000. Cost types not listed here stay at base cost.
					cost_ += 12000 * n + n / 4 * 6000;
				}
				else if (costUpType_ == 1)
				{
					cost_ += 14000 * n + n / 4 * 10000;
				}
				else if (costUpType_ == 2)
				{
					cost_ += 7000 * n + n / 4 * 2000;
				}
				else if (costUpType_ == 3)
				{
					cost_ += 28000 * n + n / 4 * 10000;
				}
				else if (costUpType_ == 4)
				{
					cost_ += 23000 * n + n / 4 * 4000;
				}

				// Rounds down to a multiple of 100.
				cost_ = cost_ / 100 * 100;
			}

			// The state is assigned last, so the check above compares against the previous state
			// and the count above sees this entry's old state.
			state_ = state;
		}

		/// <summary>
		/// 投資の必要コスト
		/// </summary>
		/// <returns></returns>
		public int GetCost()
		{
			return cost_;
		}
		
		/// <summary>
		/// 完成会話チェック
		/// </summary>
		/// <returns></returns>
		public bool CheckFinishTalk()
		{
			return finishTalkText_ != null;
		}
	}
}
