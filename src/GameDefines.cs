// 配信用の設定値
public class GameDefines
{
	/// <summary>
	/// These initialisers copy their sources once, when the class is first used; later changes to
	/// the cfg.MyConfig or main.AppData fields don't reach them.
	/// </summary>
	public static bool ADMOB_ENABLE = cfg.MyConfig.ADMOB_ENABLE;	// 広告表示
	public static int GAME_ID = cfg.MyConfig.PID;					// pid
	public static string URL_SITE = main.AppData.SITE_URL;			// サイトURL
	public static string ButtonsURL_SeltSite = string.Empty;		// サイト応答のURL
	/// <summary>
	/// siteArr has no initialiser, so it stays null until assigned.
	/// </summary>
	public static string[] siteArr;									// サイト応答の項目
	public static bool B_NeedCallSDKQuit = false;					// 終了をSDKに任せる
	public static bool ISForShenHe = false;							// 審査用の禁止語
	public static bool NoLanguageFrom = false;						// 言語ボタンを出さない
	public static int IsForeign = 0;								// 海外版
	public static bool canclickbutton = false;						// QRコード表示中
	public static int nowScreen = 0;								// QRコード表示前の画面の向き
}
