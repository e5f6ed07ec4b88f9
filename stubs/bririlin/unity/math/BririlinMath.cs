// Replacement for the framework's maths helpers (bririlin.unity.math): hit tests and dot product.
namespace bririlin.unity.math
{
	public class BririlinMath
	{
		public static bool CheckHitPointRect(int px, int py, int x, int y, int w, int h)
		{
			return x <= px && px < x + w && y <= py && py < y + h;
		}

		public static bool CheckHitRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
		{
			return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
		}

		// Dot product of the step a->b with the step b->c.
		public static int DotProduct(int ax, int ay, int bx, int by, int cx, int cy)
		{
			return (bx - ax) * (cx - bx) + (by - ay) * (cy - by);
		}
	}
}
