// Replacement for the framework's touch option (bririlin.unity.surface): flags, drag steps and
// arguments attached to a registered touch area.
namespace bririlin.unity.surface
{
	public class TouchOption
	{
		public int flag;
		public int dragX;
		public int dragY;
		public int[] args;

		public static TouchOption Create(int flag)
		{
			TouchOption o = new TouchOption();
			o.flag = flag;
			return o;
		}

		public static TouchOption Create(int[] args)
		{
			TouchOption o = new TouchOption();
			o.args = args;
			return o;
		}

		public static TouchOption Drag(int dragX, int dragY)
		{
			TouchOption o = new TouchOption();
			o.dragX = dragX;
			o.dragY = dragY;
			return o;
		}

		public TouchOption Flag(int flag)
		{
			this.flag |= flag;
			return this;
		}
	}
}
