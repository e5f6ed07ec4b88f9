// Stand-in for the framework's HTTP client (bririlin.unity.io.Http): there is no game server here.
// Every call fails as a failed connection does (an IOException, error code -1) and contacts no
// address.
namespace bririlin.unity.io
{
	public static class Http
	{
		private static int errorCode_;

		/// <summary>Fails as a connection that could not be made (the game passes option false).</summary>
		public static byte[] Connect(string url, byte[] post, bool option)
		{
			errorCode_ = -1;
			throw new System.IO.IOException("connection failed: " + url);
		}

		/// <summary>0 before any call; -1 after a failed connection.</summary>
		public static int GetErrorCode()
		{
			return errorCode_;
		}

		/// <summary>The server's error message; a failed connection has none.</summary>
		public static string GetErrorText()
		{
			return null;
		}
	}
}
