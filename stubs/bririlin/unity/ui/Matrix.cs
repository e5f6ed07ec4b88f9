// Stand-in for the framework's drawing matrix (bririlin.unity.ui): a scale about a centre, kept
// on the Graphics matrix stack.
namespace bririlin.unity.ui
{
	public class Matrix
	{
		internal float scaleX = 1;
		internal float scaleY = 1;
		internal float centerX;
		internal float centerY;

		public static Matrix ScaleTemporary(float sx, float sy, float cx, float cy)
		{
			Matrix m = new Matrix();
			m.scaleX = sx;
			m.scaleY = sy;
			m.centerX = cx;
			m.centerY = cy;
			return m;
		}
	}
}
