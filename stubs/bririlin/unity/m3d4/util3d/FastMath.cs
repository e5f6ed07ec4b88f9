// Replacement for the framework's fast maths (bririlin.unity.m3d4.util3d): square root, sine and
// cosine of whole degrees, absolute value, and a float's raw bits.
using System;

namespace bririlin.unity.m3d4.util3d
{
	public class FastMath
	{
		public static float Sqrt(float v)
		{
			return (float)Math.Sqrt(v);
		}

		public static float Sin(int degree)
		{
			return (float)Math.Sin(degree * Math.PI / 180);
		}

		public static float Cos(int degree)
		{
			return (float)Math.Cos(degree * Math.PI / 180);
		}

		public static float Abs(float v)
		{
			return Math.Abs(v);
		}

		public static int FloatToInnerInt(float v)
		{
			return BitConverter.SingleToInt32Bits(v);
		}
	}
}
