// Stand-in for the engine (UnityEngine.Application, QualitySettings, RuntimePlatform): the data
// and save paths are settable by the host; a URL to open is only recorded.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer,
		OSXPlayer,
		LinuxPlayer,
		Android,
	}

	public static class Application
	{
		/// <summary>Files shipped with the game; default: the program's StreamingAssets folder.</summary>
		public static string streamingAssetsPath = System.IO.Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets");

		/// <summary>Save data; default: a save folder beside StreamingAssets.</summary>
		public static string persistentDataPath = System.IO.Path.Combine(System.AppContext.BaseDirectory, "save");

		public static int targetFrameRate = -1;

		/// <summary>The URLs the game asked to open, in order (no browser here).</summary>
		public static readonly System.Collections.Generic.List<string> openedUrls = new System.Collections.Generic.List<string>();

		public static RuntimePlatform platform
		{
			get
			{
				if (System.OperatingSystem.IsWindows())
				{
					return RuntimePlatform.WindowsPlayer;
				}
				if (System.OperatingSystem.IsMacOS())
				{
					return RuntimePlatform.OSXPlayer;
				}
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static void OpenURL(string url)
		{
			openedUrls.Add(url);
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
	}
}
