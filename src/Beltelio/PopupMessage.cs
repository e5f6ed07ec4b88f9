/*
 * Two frame-count constants for showing a popup message.
 */
namespace Beltelio {
	// ポップアップメッセージの表示フレーム
	public class PopupMessage {
		public const int DEFAULT_MAX_FRAME = 10;	// 開始
		public const int CONSTANT_FRAME = int.MaxValue - 16;	// 表示時間（消去されるまで出しつづける）
	}
}
