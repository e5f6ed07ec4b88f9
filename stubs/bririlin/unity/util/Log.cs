// Replacement for the framework's log (bririlin.unity.util.Log): lines go to standard error.
namespace bririlin.unity.util
{
	public static class Log
	{
		public static void Info(object message)
		{
			System.Console.Error.WriteLine(message);
		}

		/// <summary>The message, then the detail when there is one.</summary>
		public static void Info(object message, object detail)
		{
			System.Console.Error.WriteLine(detail == null ? message : message + " " + detail);
		}
	}
}
