// Replacement for the framework's unsynchronised vector (bririlin.unity.m3d4.util3d): a list of
// objects with the Java Vector methods the game calls.
using System.Collections.Generic;

namespace bririlin.unity.m3d4.util3d
{
	public class FastVector
	{
		private List<object> list_ = new List<object>();

		public int Size()
		{
			return list_.Count;
		}

		public void AddElement(object o)
		{
			list_.Add(o);
		}

		public void InsertElementAt(object o, int index)
		{
			list_.Insert(index, o);
		}

		public void RemoveElementAt(int index)
		{
			list_.RemoveAt(index);
		}

		public void RemoveAllElements()
		{
			list_.Clear();
		}

		public object FirstElement()
		{
			return list_[0];
		}

		public object LastElement()
		{
			return list_[list_.Count - 1];
		}
	}
}
