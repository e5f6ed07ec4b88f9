// Replacement for the Java-style runtime: java.lang.System, Math and Runtime as the game calls them.
namespace java.lang
{
	public static class JSystem
	{
		public static long CurrentTimeMillis()
		{
			return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		/// <summary>System.arraycopy: overlapping ranges copy as if through a temporary array.</summary>
		public static void Arraycopy(System.Array src, int srcPos, System.Array dest, int destPos, int length)
		{
			System.Array.Copy(src, srcPos, dest, destPos, length);
		}
	}

	public static class JMath
	{
		public static int Abs(int v)
		{
			return v < 0 ? -v : v;
		}

		public static long Abs(long v)
		{
			return v < 0 ? -v : v;
		}

		public static float Abs(float v)
		{
			return System.Math.Abs(v);
		}
	}

	public class JRuntime
	{
		private static readonly JRuntime runtime_ = new JRuntime();

		public static JRuntime GetRuntime()
		{
			return runtime_;
		}

		public long FreeMemory()
		{
			System.GCMemoryInfo info = System.GC.GetGCMemoryInfo();
			long free = info.TotalAvailableMemoryBytes - System.GC.GetTotalMemory(false);
			return free < 0 ? 0 : free;
		}
	}
}
