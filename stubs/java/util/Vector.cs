// Replacement for the Java-style runtime: java.util.Vector (0-based, throws on a bad index, equality
// by Equals as in Java).
namespace java.util
{
	/// <summary>
	/// Unlike java.util.Vector, whose methods are synchronized, this stub takes no lock.
	/// </summary>
	public class Vector
	{
		private readonly System.Collections.Generic.List<object> list_ = new System.Collections.Generic.List<object>();

		public int Size()
		{
			return list_.Count;
		}

		public void AddElement(object o)
		{
			list_.Add(o);
		}

		/// <summary>Java's add: appends o; always true.</summary>
		public bool Add(object o)
		{
			list_.Add(o);
			return true;
		}

		public object ElementAt(int index)
		{
			return list_[index];
		}

		public void SetElementAt(object o, int index)
		{
			list_[index] = o;
		}

		public void InsertElementAt(object o, int index)
		{
			list_.Insert(index, o);
		}

		public void RemoveElementAt(int index)
		{
			list_.RemoveAt(index);
		}

		/// <summary>Removes the first occurrence; false when there is none.</summary>
		public bool RemoveElement(object o)
		{
			int index = IndexOf(o);
			if (index < 0)
			{
				return false;
			}
			list_.RemoveAt(index);
			return true;
		}

		public void RemoveAllElements()
		{
			list_.Clear();
		}

		public int IndexOf(object o)
		{
			return IndexOf(o, 0);
		}

		public int IndexOf(object o, int start)
		{
			for (int i = start; i < list_.Count; i++)
			{
				if (o == null ? list_[i] == null : o.Equals(list_[i]))
				{
					return i;
				}
			}
			return -1;
		}

		public bool Contains(object o)
		{
			return IndexOf(o) >= 0;
		}

		public object FirstElement()
		{
			if (list_.Count == 0)
			{
				// Java throws NoSuchElementException here, but this stub throws
				// InvalidOperationException with that name as its message.
				throw new System.InvalidOperationException("NoSuchElementException");
			}
			return list_[0];
		}

		public object LastElement()
		{
			if (list_.Count == 0)
			{
				throw new System.InvalidOperationException("NoSuchElementException");
			}
			return list_[list_.Count - 1];
		}
	}
}
