// Replacement for the framework's file access (bririlin.unity.io.Storage): location 3 is the
// files shipped with the game, read from Application.streamingAssetsPath.
namespace bririlin.unity.io
{
	public static class Storage
	{
		/// <summary>
		/// The whole file. Location 3 (the shipped files) is the only one the game reads, always with
		/// option false.
		/// </summary>
		public static byte[] Read(int location, bool option, string name)
		{
			if (location != 3)
			{
				throw new System.NotSupportedException("storage location " + location);
			}
			return System.IO.File.ReadAllBytes(System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, name));
		}
	}
}
