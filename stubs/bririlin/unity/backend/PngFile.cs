// Stand-in for the framework's PNG file writer (bririlin.unity.backend): only named by using
// aliases in the game; nothing of it is called.
namespace bririlin.unity.backend
{
	public class PngFile
	{
	}
}
