// Replacement for the framework's application base (bririlin.unity.ui.IApplication, with Starter
// and NotPermitException): the engine object the game's Main derives from. The host drives it
// through the App* entries (start once, one frame at a time, destroy) and sees through
// IsTerminated that the game ended. The device screen is 240 x 280, held upright.
using System.Collections.Generic;
using System.Threading;

namespace bririlin.unity.ui
{
	public abstract class IApplication : UnityEngine.MonoBehaviour
	{
		private static IApplication current_;

		private readonly Queue<KeyValuePair<System.Func<object>, object[]>> uiCalls_ = new Queue<KeyValuePair<System.Func<object>, object[]>>();
		private Thread frameThread_;
		private bool created_;
		private bool terminated_;
		private int width_ = 240;
		private int height_ = 280;
		private int viewportWidth_;
		private int viewportHeight_;
		private int orientation_ = -1;

		public static IApplication GetCurrentApp()
		{
			return current_;
		}

		/// <summary>Makes app the current application (Main calls it from its constructor).</summary>
		public static void Init(IApplication app)
		{
			current_ = app;
		}

		protected virtual void OnCreate()
		{
		}

		protected virtual void OnUpdate()
		{
		}

		protected virtual void OnDraw()
		{
		}

		protected virtual void OnSuspend()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public abstract bririlin.unity.form.FormManagerBase GetFormManager();

		// ---- host-facing entries ----

		/// <summary>Host: starts the application once (runs OnCreate).</summary>
		public void AppStart()
		{
			if (created_)
			{
				return;
			}
			created_ = true;
			frameThread_ = Thread.CurrentThread;
			OnCreate();
		}

		/// <summary>
		/// Host: one frame. Runs the calls queued for the frame thread, takes in the keys, then runs
		/// OnUpdate and OnDraw. Nothing runs once the application has terminated.
		/// </summary>
		public void AppFrame()
		{
			if (!created_ || terminated_)
			{
				return;
			}
			frameThread_ = Thread.CurrentThread;
			RunUiCalls();
			Canvas.GetInstance().BeginFrame();
			OnUpdate();
			if (!terminated_)
			{
				OnDraw();
			}
		}

		/// <summary>Host: the application is closed (runs OnDestroy).</summary>
		public void AppDestroy()
		{
			if (created_)
			{
				created_ = false;
				OnDestroy();
			}
		}

		/// <summary>Host: true once the game called Terminate; the host then exits.</summary>
		public bool IsTerminated()
		{
			return terminated_;
		}

		// ---- game-facing members ----

		public void Terminate()
		{
			terminated_ = true;
		}

		/// <summary>The logical screen the game lays out for.</summary>
		public void SetViewport(int width, int height)
		{
			viewportWidth_ = width;
			viewportHeight_ = height;
		}

		public int GetViewportWidth()
		{
			return viewportWidth_;
		}

		public int GetViewportHeight()
		{
			return viewportHeight_;
		}

		/// <summary>The device screen width in pixels.</summary>
		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		/// <summary>Locks the orientation (0..3 quarter turns); -1 follows the device.</summary>
		public void SetOrientation(int orientation)
		{
			orientation_ = orientation;
		}

		/// <summary>The orientation in effect: the locked one, else the device's (upright, 0).</summary>
		public int GetOrientation()
		{
			return orientation_ >= 0 ? orientation_ : 0;
		}

		/// <summary>Unlocks the orientation again.</summary>
		public void ResetOrientation()
		{
			orientation_ = -1;
		}

		/// <summary>True while the application is in the foreground.</summary>
		public bool Focus()
		{
			return created_;
		}

		/// <summary>The name of the assembly that holds the application.</summary>
		public string GetPackageName()
		{
			return GetType().Assembly.GetName().Name;
		}

		/// <summary>Runs call on the frame thread; when wait, this returns after it has run.</summary>
		public void RunOnUiThread(ThreadStart call, bool wait)
		{
			RunOnUiThread(() =>
			{
				call();
				return null;
			}, wait);
		}

		/// <summary>
		/// Runs call on the frame thread (at once when already on it) and hands back its result;
		/// without wait, another thread gets null back at once and the call runs at the next frame.
		/// </summary>
		public object RunOnUiThread(System.Func<object> call, bool wait)
		{
			if (frameThread_ == null || frameThread_ == Thread.CurrentThread)
			{
				return call();
			}
			object[] slot = new object[2];
			lock (uiCalls_)
			{
				uiCalls_.Enqueue(new KeyValuePair<System.Func<object>, object[]>(call, slot));
				while (wait && slot[1] == null)
				{
					Monitor.Wait(uiCalls_);
				}
			}
			return slot[0];
		}

		private void RunUiCalls()
		{
			lock (uiCalls_)
			{
				try
				{
					while (uiCalls_.Count > 0)
					{
						KeyValuePair<System.Func<object>, object[]> entry = uiCalls_.Dequeue();
						try
						{
							entry.Value[0] = entry.Key();
						}
						finally
						{
							entry.Value[1] = true;
						}
					}
				}
				finally
				{
					Monitor.PulseAll(uiCalls_);
				}
			}
		}
	}

	/// <summary>
	/// Replacement for the framework's starter: creates the engine-side global script objects. There
	/// is no engine scene here, so there is nothing to create.
	/// </summary>
	public static class Starter
	{
		public static void CreateGlobalScript()
		{
		}
	}

	/// <summary>Thrown when the application may not run; DisplayMessage says why.</summary>
	public class NotPermitException : System.Exception
	{
		public string DisplayMessage;

		public NotPermitException(string displayMessage) : base(displayMessage)
		{
			DisplayMessage = displayMessage;
		}
	}
}
