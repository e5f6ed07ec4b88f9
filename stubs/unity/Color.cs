// Stand-in for the engine (UnityEngine.Color and Texture2D): plain value holders, no GPU here.
namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public class Texture2D
	{
	}
}
