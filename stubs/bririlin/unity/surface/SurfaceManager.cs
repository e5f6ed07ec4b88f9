// Replacement for the framework's touch-surface manager base (bririlin.unity.surface): what
// Canvas.GetSurfaceManager hands back. The game's surface layer derives from it and attaches itself
// with Canvas.SetSurfaceManager; the canvas has none until then.
namespace bririlin.unity.surface
{
	public abstract class SurfaceManager
	{
		/// <summary>Lays the touch surface out again for the current orientation (always when force).</summary>
		public abstract void CheckScreenRotation(bool force);
	}
}
