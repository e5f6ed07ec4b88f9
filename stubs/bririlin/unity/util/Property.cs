// Replacement for the framework's save container (bririlin.unity.util.Property): arrays of ints,
// longs, strings and byte blocks plus child properties. The constructor's arguments are the
// defaults (copied, never shared). The byte form (ToByteArray/Load) is, big-endian through
// StreamUtil: each array as a count and its values, in the order ints, lngs, strs, bins, then the
// children, each as a length-prefixed byte block of its own byte form.
using java.io;

namespace bririlin.unity.util
{
	public class Property
	{
		public int[] ints;
		public long[] lngs;
		public string[] strs;
		public byte[][] bins;
		public Property[] pros;

		/// <summary>Null arguments give empty arrays; children are copied from the given templates.</summary>
		public Property(Property[] pros, int[] ints, long[] lngs, string[] strs, byte[][] bins)
		{
			this.ints = ints == null ? new int[0] : (int[])ints.Clone();
			this.lngs = lngs == null ? new long[0] : (long[])lngs.Clone();
			this.strs = strs == null ? new string[0] : (string[])strs.Clone();
			this.bins = new byte[bins == null ? 0 : bins.Length][];
			for (int i = 0; i < this.bins.Length; i++)
			{
				this.bins[i] = bins[i] == null ? null : (byte[])bins[i].Clone();
			}
			this.pros = new Property[pros == null ? 0 : pros.Length];
			for (int i = 0; i < this.pros.Length; i++)
			{
				Property p = pros[i];
				this.pros[i] = new Property(p.pros, p.ints, p.lngs, p.strs, p.bins);
			}
		}

		public byte[] ToByteArray()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, ints.Length);
			foreach (int v in ints)
			{
				StreamUtil.WriteInt(os, v);
			}
			StreamUtil.WriteInt(os, lngs.Length);
			foreach (long v in lngs)
			{
				StreamUtil.WriteLong(os, v);
			}
			StreamUtil.WriteInt(os, strs.Length);
			foreach (string v in strs)
			{
				StreamUtil.WriteString(os, v);
			}
			StreamUtil.WriteInt(os, bins.Length);
			foreach (byte[] v in bins)
			{
				StreamUtil.Write(os, v, true);
			}
			StreamUtil.WriteInt(os, pros.Length);
			foreach (Property v in pros)
			{
				StreamUtil.Write(os, v.ToByteArray(), true);
			}
			return os.ToByteArray();
		}

		/// <summary>
		/// Reads the byte form over the current values. An array stored shorter than the current one
		/// keeps the current values past its end; a longer one grows the array.
		/// </summary>
		public void Load(byte[] data)
		{
			ByteArrayInputStream st = new ByteArrayInputStream(data);
			int n = StreamUtil.ReadInt(st);
			ints = Grow(ints, n);
			for (int i = 0; i < n; i++)
			{
				ints[i] = StreamUtil.ReadInt(st);
			}
			n = StreamUtil.ReadInt(st);
			lngs = Grow(lngs, n);
			for (int i = 0; i < n; i++)
			{
				lngs[i] = StreamUtil.ReadLong(st);
			}
			n = StreamUtil.ReadInt(st);
			strs = Grow(strs, n);
			for (int i = 0; i < n; i++)
			{
				strs[i] = StreamUtil.ReadString(st);
			}
			n = StreamUtil.ReadInt(st);
			bins = Grow(bins, n);
			for (int i = 0; i < n; i++)
			{
				bins[i] = StreamUtil.Read(st, true);
			}
			n = StreamUtil.ReadInt(st);
			pros = Grow(pros, n);
			for (int i = 0; i < n; i++)
			{
				if (pros[i] == null)
				{
					pros[i] = new Property(null, null, null, null, null);
				}
				pros[i].Load(StreamUtil.Read(st, true));
			}
		}

		private static T[] Grow<T>(T[] array, int length)
		{
			if (array.Length >= length)
			{
				return array;
			}
			T[] grown = new T[length];
			System.Array.Copy(array, grown, array.Length);
			return grown;
		}
	}
}
