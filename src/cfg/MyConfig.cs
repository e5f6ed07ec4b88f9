/*
 * Holds the app's global settings as mutable static fields on a Config subclass. Several debug
 * switches are computed from DEBUG and PTW once, when the class initializes, so changing those two
 * later does not update them.
 */
using bririlin.common.cfg;

namespace cfg {

	public class MyConfig : Config {
		
		public static int APPLI_TYPE						= 2;
		
		public static bool DEBUG							= false;
		public static bool PTW								= false;
		/// <summary>
		/// Static initializers run in declaration order, so DEBUG and PTW must stay above every
		/// field derived from them. With DEBUG false, all these derived switches start false.
		/// </summary>
		public static bool COUNT_ENABLE						= DEBUG ? true : false;
		public static bool PRINT							= DEBUG ? true : false;
		public static bool USE_UNUSE_CHECK					= DEBUG ? !PTW : false;
		public static int LANGUAGE							= -1;
		public static bool LOWDEPTH_TEST					= false;
		public static bool FULLSCREEN						= false;
		public static int AD_SIZE							= 0;//縦・横幅のサイズ 0・・・大 1 ・・・小
		public static bool LOCALIZE_FONT_SCALE				= false;
		
		public static bool ICLOUD 							= true;
		
		public static string BASE64_PUBLIC_KEY				= "YOUR_BASE64_PUBLIC_KEY";
		
		public static string AD_UNIT_ID = "YOUR_AD_UNIT_ID";

		
		public static bool TRACE_URL = true;
		
		public static bool DEBUG_UID						= true;
		public static string UID							= "YOUR_DEBUG_UID";
		
		public static bool REGIST_ENABLE					= false;
		
		public static bool TRIAL_VERSION					= false;
		
		public static bool ADMOB_ENABLE						= false;
		
		public static bool DEBUG_CMD						= DEBUG ? true : false;
		/// <summary>
		/// SHOW_DEBUG and SHOW_FPS, like USE_UNUSE_CHECK, are on only when DEBUG is true and PTW is
		/// false.
		/// </summary>
		public static bool SHOW_DEBUG						= DEBUG ? !PTW : false;
		public static bool SHOW_FPS							= DEBUG ? !PTW : false;
		public static bool SHOW_MEM							= (DEBUG ? 0 : 0) != 0;
		public static bool UNITY_EDITOR                    = false;
		
		public static int PID = 40;
		public static string APPLI_NAME = "cruise_android_ja";
		public static string OUTPUT_CSV_NAME = "World Cruise Story";
		
		public static string URL_SITECLICK   = "http://tracker.example:81/gm/android/aloneCommon/BtSiteClick.php?";//サイトクリックログURL
		public static string URL_GETSELFSITE = "http://tracker.example:81/gm/android/aloneCommon/GetBtSite.php?" ;//自サイトURL取得URL
	}
}
