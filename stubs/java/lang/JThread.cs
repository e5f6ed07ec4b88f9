// Replacement for the Java-style runtime: java.lang.Thread and Runnable (a real thread running Run()).
namespace java.lang
{
	public interface JRunnable
	{
		void Run();
	}

	public class JThread
	{
		private readonly System.Threading.Thread thread_;

		public JThread(JRunnable runnable) : this(new System.Threading.ThreadStart(runnable.Run))
		{
		}

		public JThread(System.Threading.ThreadStart start)
		{
			thread_ = new System.Threading.Thread(start);
			thread_.IsBackground = true;
		}

		public void Start()
		{
			thread_.Start();
		}

		public static void Sleep(long millis)
		{
			System.Threading.Thread.Sleep((int)millis);
		}
	}
}
