// Replacement for the Java-style runtime: java.lang.String helpers (byte decoding, valueOf, length,
// charAt, substring with Java's arguments).
namespace java.lang
{
	public static class JString
	{
		/// <summary>new String(bytes): the shipped text files are UTF-8.</summary>
		public static string New(byte[] bytes)
		{
			return System.Text.Encoding.UTF8.GetString(bytes);
		}

		public static string ValueOf(object o)
		{
			if (o == null)
			{
				return "null";
			}
			if (o is bool b)
			{
				return b ? "true" : "false";
			}
			return System.Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public static class StringEx
	{
		public static int Length(string s)
		{
			return s.Length;
		}

		public static char CharAt(string s, int index)
		{
			return s[index];
		}

		/// <summary>Java's substring(begin): from begin to the end.</summary>
		public static string SubstringJ(string s, int begin)
		{
			return s.Substring(begin);
		}

		/// <summary>Java's substring(begin, end): end is exclusive.</summary>
		public static string SubstringJ(string s, int begin, int end)
		{
			return s.Substring(begin, end - begin);
		}
	}
}
