namespace Beltelio {
	// チップモデルID
	public class CM {
		public const int EMPTY = 0;			// 空きチップ
		public const int OBJ_STAIRWELL = 6;	// 吹き抜けの枠
		public const int S_WALL = 108;		// 壁
		public const int S_STAIRS = 116;	// 階段
		public const int S_STAIR = 117;		// 階段（吹き抜け上）
	}
}
