// Replacement for the Java-style runtime: Java's multi-dimensional "new T[a][b]..." as jagged arrays.
namespace java.util
{
	public static class JTool
	{
		/// <summary>
		/// Builds a jagged array of type T with the given lengths; ranks beyond the given lengths
		/// stay null, as in Java's new int[2][][].
		/// </summary>
		public static T MakeArray<T>(params int[] dims)
		{
			return (T)(object)Make(typeof(T), dims, 0);
		}

		private static System.Array Make(System.Type type, int[] dims, int level)
		{
			System.Type element = type.GetElementType();
			System.Array array = System.Array.CreateInstance(element, dims[level]);
			if (level + 1 < dims.Length)
			{
				for (int i = 0; i < dims[level]; i++)
				{
					array.SetValue(Make(element, dims, level + 1), i);
				}
			}
			return array;
		}
	}
}
