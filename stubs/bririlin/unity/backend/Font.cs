// Stand-in for the framework's back-end font (bririlin.unity.backend): only named by a using
// alias in the game; nothing of it is called.
namespace bririlin.unity.backend
{
	public class Font
	{
	}
}
