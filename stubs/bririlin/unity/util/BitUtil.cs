// Replacement for the framework's bit helpers (bririlin.unity.util.BitUtil): test, set and clear
// flag bits.
namespace bririlin.unity.util
{
	public static class BitUtil
	{
		public static bool Check(int value, int bits)
		{
			return (value & bits) != 0;
		}

		public static bool Check(long value, long bits)
		{
			return (value & bits) != 0;
		}

		public static int On(int value, int bits)
		{
			return value | bits;
		}

		public static short Off(short value, int bits)
		{
			return (short)(value & ~bits);
		}

		public static int Off(int value, int bits)
		{
			return value & ~bits;
		}
	}
}
