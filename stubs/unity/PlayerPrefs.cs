// Stand-in for the engine (UnityEngine.PlayerPrefs): the preferences are kept in a file
// (playerprefs.txt, one "key<TAB>value" a line) under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, which writes preferences on Save or quit, each SetInt here rereads and
	/// rewrites the whole file at once.
	/// </summary>
	public static class PlayerPrefs
	{
		private static string FilePath()
		{
			return Path.Combine(Application.persistentDataPath, "playerprefs.txt");
		}

		private static Dictionary<string, string> Load()
		{
			Dictionary<string, string> prefs = new Dictionary<string, string>();
			string path = FilePath();
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0)
					{
						prefs[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
				}
			}
			return prefs;
		}

		public static bool HasKey(string key)
		{
			lock (typeof(PlayerPrefs))
			{
				return Load().ContainsKey(key);
			}
		}

		public static void SetInt(string key, int value)
		{
			lock (typeof(PlayerPrefs))
			{
				Dictionary<string, string> prefs = Load();
				prefs[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
				List<string> lines = new List<string>();
				foreach (KeyValuePair<string, string> pair in prefs)
				{
					lines.Add(pair.Key + "\t" + pair.Value);
				}
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllLines(FilePath(), lines);
			}
		}
	}
}
