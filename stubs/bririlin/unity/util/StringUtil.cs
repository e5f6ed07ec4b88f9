// Replacement for the framework's string helpers (bririlin.unity.util.StringUtil): splitting,
// "<n>" argument replacement, padding and reading text files from an archive.
using System.Collections.Generic;

namespace bririlin.unity.util
{
	public static class StringUtil
	{
		/// <summary>
		/// Splits on every occurrence of delim, keeping empty fields (also at the ends); an empty
		/// source gives an empty array.
		/// </summary>
		public static string[] Split(string src, string delim)
		{
			if (src.Length == 0)
			{
				return new string[0];
			}
			return src.Split(delim);
		}

		/// <summary>
		/// Split with options: trim each field, drop empty fields, and treat each character of
		/// delim as a separator of its own.
		/// </summary>
		public static string[] Split(string src, string delim, bool trim, bool skipEmpty, bool anyChar)
		{
			string[] fields = anyChar ? (src.Length == 0 ? new string[0] : src.Split(delim.ToCharArray())) : Split(src, delim);
			List<string> result = new List<string>();
			foreach (string field in fields)
			{
				string f = trim ? field.Trim() : field;
				if (!(skipEmpty && f.Length == 0))
				{
					result.Add(f);
				}
			}
			return result.ToArray();
		}

		/// <summary>Replaces every occurrence of oldStr with newStr.</summary>
		public static string Replace(string text, string oldStr, string newStr)
		{
			return text.Replace(oldStr, newStr);
		}

		/// <summary>
		/// Replaces "&lt;n&gt;" with the n-th field of args, a tab-separated list: Replace("&lt;0&gt;階",
		/// "3") gives "3階". An empty text gives args itself.
		/// </summary>
		public static string Replace(string text, string args)
		{
			if (args == null)
			{
				return text;
			}
			if (text.Length == 0)
			{
				return args;
			}
			string[] fields = args.Split('\t');
			for (int i = 0; i < fields.Length; i++)
			{
				text = text.Replace("<" + i + ">", fields[i]);
			}
			return text;
		}

		/// <summary>Pads str on the left with spaces to len characters; a longer str is kept whole.</summary>
		public static string FormatString(string str, int len)
		{
			return FormatString(str, len, ' ');
		}

		public static string FormatString(string str, int len, char padding)
		{
			return FormatString(str, len, padding, false);
		}

		/// <summary>Pads str with padding to len characters: on the right when alignLeft, else on the left.</summary>
		public static string FormatString(string str, int len, char padding, bool alignLeft)
		{
			return alignLeft ? str.PadRight(len, padding) : str.PadLeft(len, padding);
		}

		/// <summary>
		/// The non-empty lines of a UTF-8 text file in the archive ("\r" at a line end is dropped),
		/// or null when the archive has no such file.
		/// </summary>
		public static string[] LoadStringArray(JarInflater jar, string name)
		{
			byte[] data = jar.GetData(name);
			if (data == null)
			{
				return null;
			}
			List<string> lines = new List<string>();
			foreach (string line in System.Text.Encoding.UTF8.GetString(data).Split('\n'))
			{
				string l = line.EndsWith("\r") ? line.Substring(0, line.Length - 1) : line;
				if (l.Length != 0)
				{
					lines.Add(l);
				}
			}
			return lines.ToArray();
		}
	}
}
