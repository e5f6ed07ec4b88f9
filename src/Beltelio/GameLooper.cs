namespace Beltelio {
	// GameForm の状態
	public class GameLooper {
		public const int EDIT_DESTRUCT_MODE = 3;	// 撤去
		public const int GUIDE_ROOM_MODE = 7;		// 部屋への案内
	}
}
