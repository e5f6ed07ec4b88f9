// Replacement for the Java-style runtime: java.util.Random with Java's 48-bit linear congruential
// generator, so that nextInt keeps Java's contract.
namespace java.util
{
	public class JRandom
	{
		private const long MULTIPLIER = 0x5DEECE66DL;
		private const long ADDEND = 0xBL;
		private const long MASK = (1L << 48) - 1;
		private static long seedUniquifier_ = 8682522807148012L;

		private long seed_;

		/// <summary>
		/// Seeds from Stopwatch ticks where Java uses System.nanoTime; an explicit seed still gives
		/// Java's exact sequence.
		/// </summary>
		public JRandom() : this(NextSeedUniquifier() ^ System.Diagnostics.Stopwatch.GetTimestamp())
		{
		}

		public JRandom(long seed)
		{
			SetSeed(seed);
		}

		private static long NextSeedUniquifier()
		{
			lock (typeof(JRandom))
			{
				seedUniquifier_ *= 1181783497276652981L;
				return seedUniquifier_;
			}
		}

		public void SetSeed(long seed)
		{
			lock (this)
			{
				seed_ = (seed ^ MULTIPLIER) & MASK;
			}
		}

		protected int Next(int bits)
		{
			lock (this)
			{
				seed_ = (seed_ * MULTIPLIER + ADDEND) & MASK;
				return (int)((ulong)seed_ >> (48 - bits));
			}
		}

		public int NextInt()
		{
			return Next(32);
		}
	}
}
