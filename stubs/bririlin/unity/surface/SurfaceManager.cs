// Replacement for the framework's touch-surface manager base (bririlin.unity.surface): what
// Canvas.GetSurfaceManager would hand back. Nothing derives from it or attaches one, so the canvas
// has none and GetSurfaceManager stays null, which the game's callers check for.
namespace bririlin.unity.surface
{
	public abstract class SurfaceManager
	{
		/// <summary>Lays the touch surface out again for the current orientation (always when force).</summary>
		public abstract void CheckScreenRotation(bool force);
	}
}
