// Stand-in for the engine (UnityEngine.AndroidJavaClass): there is no Android plugin here.
// Construction and static calls are recorded in Calls; a call returns its type's default.
namespace UnityEngine
{
	public class AndroidJavaClass
	{
		/// <summary>"class" on construction and "class.method" on each call, in order.</summary>
		public static readonly System.Collections.Generic.List<string> Calls = new System.Collections.Generic.List<string>();

		private readonly string className_;

		public AndroidJavaClass(string className)
		{
			className_ = className;
			lock (Calls)
			{
				Calls.Add(className);
			}
		}

		public void CallStatic(string methodName, params object[] args)
		{
			lock (Calls)
			{
				Calls.Add(className_ + "." + methodName);
			}
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			CallStatic(methodName, args);
			return default(T);
		}
	}
}
