// Stand-in for the framework's font (bririlin.unity.ui): no glyphs, only metrics worked out from
// the size: a full-width character is `size` wide, a half-width one half of that.
using System.Text.RegularExpressions;

namespace bririlin.unity.ui
{
	public class Font
	{
		private int size_;

		public Font(int size)
		{
			size_ = size;
		}

		public Font(Font font)
		{
			size_ = font.size_;
		}

		public int GetSize()
		{
			return size_;
		}

		public void SetSize(int size, bool apply)
		{
			size_ = size;
		}

		public int GetHeight()
		{
			return size_;
		}

		internal float CharWidthF(char c)
		{
			bool half = c < 0x100 || (c >= 0xff61 && c <= 0xff9f);
			return half ? size_ / 2f : size_;
		}

		public float StringWidthF(string s)
		{
			float w = 0;
			foreach (char c in s)
			{
				w += CharWidthF(c);
			}
			return w;
		}

		public int StringWidth(string s)
		{
			return (int)StringWidthF(s);
		}

		// Width of a text with layout tags (<co=...>, <br>, ...), which take no room.
		public int StringWidth2(string s)
		{
			return StringWidth(StripTags(s));
		}

		internal static string StripTags(string s)
		{
			return Regex.Replace(s, "</?[a-z]+(=[^>]*)?>", "");
		}
	}
}
