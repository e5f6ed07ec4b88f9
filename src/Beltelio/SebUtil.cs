namespace Beltelio {
	// SEB スプライトのコマンド（画像番号の欄）
	public class SebUtil {
		public const int SEB_CMD_WALLPAPER = -1;	// 画像を持たないレイアウト指定
	}
}
