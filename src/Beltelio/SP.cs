namespace Beltelio {
	// save_ の添字
	public class SP {
		public const int M_NAME = 0;		// strs: 名前
		public const int CX = 4;			// ints: カーソルX
		public const int CY = 5;			// ints: カーソルY
		public const int D_CUR = 37;		// ints: 表示中の階
	}
}
