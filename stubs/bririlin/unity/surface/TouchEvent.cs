// Replacement for the framework's touch event (bririlin.unity.surface): what a form's OnTouchEvent
// receives; the game's GameView creates these from the host's touches.
namespace bririlin.unity.surface
{
	public class TouchEvent
	{
		public TouchComponent component;
		public int type;
		public int x;
		public int y;
		public int dx;
		public int dy;
		public int pinch;

		public TouchEvent(TouchComponent component, int type, int x, int y)
		{
			this.component = component;
			this.type = type;
			this.x = x;
			this.y = y;
		}
	}
}
