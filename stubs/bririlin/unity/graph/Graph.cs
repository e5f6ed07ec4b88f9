// Replacement for the framework's graph helpers (bririlin.unity.graph): easing between two values
// over a number of frames.
namespace bririlin.unity.graph
{
	public class Graph
	{
		// Moves from start to end over duration frames. ease is a percentage: positive values ease
		// out (fast start), negative values ease in (slow start), 0 is linear.
		public static float Easing(float start, float end, float duration, float frame, float ease)
		{
			if (duration <= 0 || frame >= duration)
			{
				return end;
			}
			if (frame <= 0)
			{
				return start;
			}
			float t = frame / duration;
			float e = ease / 100f;
			t = t + e * t * (1 - t);
			return start + (end - start) * t;
		}

		public static int Easing(int start, int end, int duration, int frame, int ease)
		{
			return (int)Easing((float)start, (float)end, (float)duration, (float)frame, (float)ease);
		}

		public static int Easing(int start, int end, int duration, int frame)
		{
			return Easing(start, end, duration, frame, 0);
		}
	}
}
