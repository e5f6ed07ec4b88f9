// Stand-in for the engine (UnityEngine.AndroidJavaClass): there is no Android plugin here.
// A call does nothing and returns its type's default.
namespace UnityEngine
{
	public class AndroidJavaClass
	{
		public AndroidJavaClass(string className)
		{
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return default(T);
		}
	}
}
