// Replacement for the framework's language support (bririlin.unity.util.Language): the language in
// use and the two translation tables that Main hands over (soft-key labels and texts). A table row
// is the source text (column 0) followed by its translation for each language, in the order of
// CODES; column 0 is also the Japanese text. A text missing from the table, or with an empty
// translation, stays as it is.
using System.Collections.Generic;

namespace bririlin.unity.util
{
	public static class Language
	{
		/// <summary>The language codes, indexed by Get().</summary>
		private static readonly string[] CODES = { "ja-JP", "en-US", "zh-CN" };

		private static Dictionary<string, string[]> softLabelTable_ = new Dictionary<string, string[]>();
		private static Dictionary<string, string[]> textTable_ = new Dictionary<string, string[]>();

		/// <summary>
		/// The language in use: Config.LANGUAGE when it names one, else Japanese, the language the
		/// game's texts are written in.
		/// </summary>
		public static int Get()
		{
			int lang = bririlin.common.cfg.Config.LANGUAGE;
			return lang >= 0 && lang < CODES.Length ? lang : 0;
		}

		public static string GetLanguageCode()
		{
			return CODES[Get()];
		}

		public static bool Japanese()
		{
			return Get() == 0;
		}

		public static bool English()
		{
			return Get() == 1;
		}

		/// <summary>Dates read year, month, day (as in Japanese and Chinese).</summary>
		public static bool IsJapaneseStyleCalendar()
		{
			return Get() != 1;
		}

		public static void SetSoftLabelTable(string[][] table)
		{
			softLabelTable_ = ToMap(table);
		}

		public static void SetTextTable(string[][] table)
		{
			textTable_ = ToMap(table);
		}

		private static Dictionary<string, string[]> ToMap(string[][] table)
		{
			Dictionary<string, string[]> map = new Dictionary<string, string[]>();
			foreach (string[] row in table)
			{
				if (row.Length > 0)
				{
					map[row[0]] = row;
				}
			}
			return map;
		}

		private static string Lookup(Dictionary<string, string[]> table, string text)
		{
			string[] row;
			if (text != null && table.TryGetValue(text, out row))
			{
				int lang = Get();
				if (lang < row.Length && row[lang].Length > 0)
				{
					return row[lang];
				}
			}
			return null;
		}

		/// <summary>The text in the language in use; with fallback false, null when it has no translation.</summary>
		public static string TranslateText(string text, bool fallback)
		{
			string result = Lookup(textTable_, text);
			return result == null && fallback ? text : result;
		}

		public static string TranslateSoftLabel(string label)
		{
			string result = Lookup(softLabelTable_, label);
			return result == null ? label : result;
		}

		/// <summary>TranslateText with fallback; note is the translators' remark and takes no part.</summary>
		public static string LT(string text, string note)
		{
			return TranslateText(text, true);
		}
	}
}
