/*
 * Provides one lazily created pad whose GetMode always returns 0.
 */
namespace surface
{
	// ゲームパッド（画面上のソフトキー配置）
	public class GamePad
	{
		private static GamePad instance_;
		// 0: 通常  2: ソフトキーを左右に置く（画面上のパッドは無いので常に通常）
		private const int MODE_NORMAL = 0;

		public static GamePad GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new GamePad();
			}
			return instance_;
		}

		public int GetMode()
		{
			return MODE_NORMAL;
		}
	}
}
