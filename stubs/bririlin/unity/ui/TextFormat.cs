// Replacement for the framework's text format (bririlin.unity.ui): "SIZE,DX,DY" as the game writes
// it (e.g. "10,,+1", "-1,+20"): a size (signed = relative to the current font, empty = kept) and
// an offset added to the drawing position.
using System.Globalization;

namespace bririlin.unity.ui
{
	public class TextFormat
	{
		private string size_ = "";
		private float dx_;
		private float dy_;

		public static TextFormat Create(string format)
		{
			TextFormat f = new TextFormat();
			string[] parts = format.Split(',');
			f.size_ = parts[0].Trim();
			if (parts.Length > 1 && parts[1].Trim() != "")
			{
				f.dx_ = float.Parse(parts[1], CultureInfo.InvariantCulture);
			}
			if (parts.Length > 2 && parts[2].Trim() != "")
			{
				f.dy_ = float.Parse(parts[2], CultureInfo.InvariantCulture);
			}
			return f;
		}

		internal int GetSize(int current)
		{
			if (size_ == "")
			{
				return current;
			}
			int v = int.Parse(size_, CultureInfo.InvariantCulture);
			return size_[0] == '+' || size_[0] == '-' ? current + v : v;
		}

		internal float GetDX()
		{
			return dx_;
		}

		internal float GetDY()
		{
			return dy_;
		}
	}
}
