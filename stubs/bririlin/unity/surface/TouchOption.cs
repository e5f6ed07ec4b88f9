// Replacement for the framework's touch option (bririlin.unity.surface): flags and arguments
// attached to a registered touch area; a drag option keeps no steps (nothing reads them).
namespace bririlin.unity.surface
{
	public class TouchOption
	{
		public int flag;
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
			return new TouchOption();
		}

		public TouchOption Flag(int flag)
		{
			this.flag |= flag;
			return this;
		}
	}
}
