/*
 * Keeps the shared view and gamepad, fetched when the class is first used.
 */
namespace surface
{
	// 画面部品
	public class SurfaceManager
	{
		public static GameView view_ = GameView.GetInstance();
		public static GamePad gpad_ = GamePad.GetInstance();
	}
}
