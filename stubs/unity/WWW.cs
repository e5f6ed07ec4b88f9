// Stand-in for the engine (UnityEngine.WWW): reads file:// URLs and plain paths from disk at once;
// no network here. A file that cannot be read gives an empty text and sets error.
namespace UnityEngine
{
	public class WWW
	{
		public readonly string text = string.Empty;
		public readonly string error;

		public WWW(string url)
		{
			string path = url;
			if (path.StartsWith("file://", System.StringComparison.OrdinalIgnoreCase))
			{
				path = path.Substring(7).TrimStart('/');
				if (!(path.Length > 1 && path[1] == ':'))
				{
					path = "/" + path;
				}
			}
			try
			{
				text = System.IO.File.ReadAllText(path, System.Text.Encoding.UTF8);
			}
			catch (System.Exception e)
			{
				error = e.Message;
			}
		}
	}
}
