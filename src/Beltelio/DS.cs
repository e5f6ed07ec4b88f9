namespace Beltelio {
	// タッチ部品ID
	public class DS {
		public const int COMP_TOUCH_CAMERA = 17;	// カメラ操作
	}
}
