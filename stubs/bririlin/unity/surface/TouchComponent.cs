// Replacement for the framework's touch component (bririlin.unity.surface): one touch area that a
// form registers while drawing; the game's GameView creates these and hit-tests them.
namespace bririlin.unity.surface
{
	public class TouchComponent
	{
		public int id;
		public int value;
		public int x;
		public int y;
		public int w;
		public int h;
		public int paintX;
		public int paintY;
		public TouchOption option;

		public TouchComponent(int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			this.id = id;
			this.x = x;
			this.y = y;
			this.w = w;
			this.h = h;
			this.value = value;
			this.option = option;
			paintX = x + w / 2;
			paintY = y + h / 2;
		}
	}
}
