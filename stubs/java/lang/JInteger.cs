// Replacement for the Java-style runtime: java.lang.Integer / Long as the game calls them.
namespace java.lang
{
	public class JInteger
	{
		private readonly int value_;

		public JInteger(int value)
		{
			value_ = value;
		}

		public int IntValue()
		{
			return value_;
		}

		/// <summary>
		/// Bad input throws FormatException or OverflowException here, where Java's
		/// Integer.parseInt throws NumberFormatException.
		/// </summary>
		public static int ParseInt(string s)
		{
			return int.Parse(s, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture);
		}

		public override bool Equals(object o)
		{
			return o is JInteger i && i.value_ == value_;
		}

		public override int GetHashCode()
		{
			return value_;
		}

		public override string ToString()
		{
			return value_.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public static class JLong
	{
		public static long ParseLong(string s)
		{
			return long.Parse(s, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
