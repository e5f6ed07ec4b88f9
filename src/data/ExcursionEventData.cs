using bririlin.unity.util;

namespace data
{
	using main;
	using java.io;
	using java.lang;

	/// <summary>
	/// エクスカーションイベントのコアデータクラス
	/// </summary>
	public class ExcursionEventData : BaseData
	{
		/// <summary>
		/// 無制限でイベント発生
		/// </summary>
		public const int FLAG_INFINITY = 1;

		/// <summary>
		/// アイテムイベント
		/// </summary>
		public const int TYPE_ITEM = 0;

		/// <summary>
		/// 投資イベント
		/// </summary>
		public const int TYPE_INVEST = 1;

		/// <summary>
		/// AppData への参照
		/// </summary>
		public static AppData apdat_;

		/// <summary>
		/// イベントの名前
		/// </summary>
		public string name_;

		/// <summary>
		/// イベントのアイコン
		/// </summary>
		public int icon_;

		/// <summary>
		/// 国
		/// </summary>
		public int country_;

		/// <summary>
		/// 発生順
		/// </summary>
		public int occur_;

		/// <summary>
		/// 発生確率
		/// </summary>
		public int ratio_;

		/// <summary>
		/// 実行条件のスクリプトデータ
		/// </summary>
		public int[][] termsScript_;

		/// <summary>
		/// 実行処理のスクリプトデータ
		/// </summary>
		public int[][] execsScript_;

		/// <summary>
		/// 会話
		/// </summary>
		public string eventTalkText_;

		/// <summary>
		/// 実行回数
		/// </summary>
		public int count_;

		/// <summary>
		/// イベントタイプ
		/// </summary>
		public int type_;

		/// <summary>
		/// 実行するアイテム id
		/// </summary>
		public int item_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="no"></param>
		/// <param name="src"></param>
		public ExcursionEventData(int no, string src)
		{
			// AppData への参照を取得
			if (apdat_ == null)
			{
				// Cached once and shared by every instance; AppData must exist before the first
				// excursion event is built.
				apdat_ = AppData.GetInstance();
			}

			// The id is the row position passed in, which is what CountryData's event table
			// indexes rely on.
			id_ = no;
			Load(src);
		}

		/// <summary>
		/// バイナリファイルからのロード
		/// </summary>
		/// <param name="src"></param>
		public void Load(string src)
		{
			int at = 0;

			string[] ss = StringUtil.Split(src, "\t");

			name_ = ss[at++];
			country_ = JInteger.ParseInt(ss[at++]);
			occur_ = JInteger.ParseInt(ss[at++]);
			ratio_ = JInteger.ParseInt(ss[at++]);
			termsScript_ = EventData.ReadScript(ss[at++]);
			execsScript_ = EventData.ReadScript(ss[at++]);
			eventTalkText_ = null;
			int emotion = JInteger.ParseInt(ss[at++]);
			// Lines of talk separated by "|" are re-joined into one tab-separated record of
			// emotion, -1, then each line. For example, emotion 2 with "a|b" gives "2\t-1\ta\tb".
			string[] talk = StringUtil.Split(ss[at++], "|");
			// Whether an empty column still yields one element depends on StringUtil.Split; only
			// when it yields none does eventTalkText_ stay null.
			if (talk.Length > 0)
			{
				eventTalkText_ = JString.ValueOf(emotion) + "\t-1";
				for (int j = 0; j < talk.Length; j++)
				{
					eventTalkText_ += "\t" + talk[j];
				}
			}
			flag_ = JInteger.ParseInt(ss[at++]);
		}

		/// <summary>
		/// ニューゲーム
		/// </summary>
		public void NewGame()
		{
			count_ = 0;
			// The first statement that gives an item, starts a sale or reveals an investment
			// decides the type, item and icon; later statements are ignored.
			for (int i = 0; i < execsScript_.Length; ++i)
			{
				int script = execsScript_[i][0];
				if (script == EventData.SCR_SALE || script == EventData.SCR_ITEM)
				{
					type_ = TYPE_ITEM;
					item_ = execsScript_[i][1];
					// Needs the item and investment tables loaded before this runs, since the icon
					// is looked up by index.
					icon_ = apdat_.itemData_[item_].icon_;
					break;
				}
				else if (script == EventData.SCR_INVEST)
				{
					type_ = TYPE_INVEST;
					item_ = execsScript_[i][1];
					icon_ = apdat_.investData_[item_].icon_;
					break;
				}
			}
		}

		/// <summary>
		/// ロード
		/// </summary>
		/// <param name="stream"></param>
		public void Deserialize(InputStream stream)
		{
			// Type, item and icon are not saved; they are derived again from the script before the
			// saved count is applied.
			NewGame();
			count_ = StreamUtil.ReadInt(stream);
		}

		/// <summary>
		/// セーブ
		/// </summary>
		/// <param name="os"></param>
		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, count_);
		}
	}
}
