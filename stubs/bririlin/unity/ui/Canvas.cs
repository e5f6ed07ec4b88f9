// Replacement for the framework's screen and key input (bririlin.unity.ui.Canvas). Keys are
// bitmasks (bit n = key code n; 16 LEFT, 17 UP, 18 RIGHT, 19 DOWN, 20 OK, 21 left soft key, 22 right
// soft key). The host presses and releases keys between frames (PressKey/ReleaseKey); at the start
// of each frame the canvas fixes what is held, what went down (pulse) and what repeats, and which
// soft-key labels were on show. A URL to open is recorded through Application.OpenURL (no browser
// here).
namespace bririlin.unity.ui
{
	public class Canvas
	{
		private static Canvas instance_;

		private int hostHeld_;
		private int hostPressed_;
		private int injected_;
		private int ignore_;
		private int prev_;
		private int state_;
		private int pulse_;
		private int repeat_;
		private readonly int[] holdFrames_ = new int[32];
		private int repeatInterval_ = 10;
		private int doubleInterval_ = 4;

		private readonly string[] pendingLabels_ = new string[4];
		private readonly string[] shownLabels_ = new string[4];

		private int background_;
		private IApplication display_;
		private bool linearFilter_ = true;

		public static Canvas GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new Canvas();
			}
			return instance_;
		}

		// ---- host-facing ----

		/// <summary>Host: the keys in bits go down (they count from the next frame).</summary>
		public void PressKey(int bits)
		{
			hostHeld_ |= bits;
			hostPressed_ |= bits;
		}

		/// <summary>Host: the keys in bits come up.</summary>
		public void ReleaseKey(int bits)
		{
			hostHeld_ &= ~bits;
		}

		/// <summary>
		/// Fixes the keys for the frame that starts (IApplication.AppFrame calls it before the
		/// update): a key pressed since the last frame pulses even when it was already released.
		/// </summary>
		internal void BeginFrame()
		{
			ignore_ &= hostHeld_ & ~hostPressed_;
			int fresh = hostPressed_ | injected_;
			int cur = ((hostHeld_ | hostPressed_) & ~ignore_) | injected_;
			pulse_ = (cur & ~prev_) | fresh;
			repeat_ = 0;
			for (int b = 0; b < 32; b++)
			{
				int bit = 1 << b;
				if ((cur & bit) == 0)
				{
					holdFrames_[b] = 0;
					continue;
				}
				holdFrames_[b] = (fresh & bit) != 0 ? 1 : holdFrames_[b] + 1;
				if ((holdFrames_[b] - 1) % repeatInterval_ == 0)
				{
					repeat_ |= bit;
				}
			}
			state_ = cur;
			prev_ = hostHeld_;
			hostPressed_ = 0;
			injected_ = 0;
			UpdateSoftLabel();
		}

		// ---- keys ----

		/// <summary>Went down this frame.</summary>
		public bool CheckKeyPulse(int bits)
		{
			return (pulse_ & bits) != 0;
		}

		/// <summary>Went down this frame, or has been held for a multiple of the repeat interval.</summary>
		public bool CheckKeyRepeat(int bits)
		{
			return (repeat_ & bits) != 0;
		}

		/// <summary>Held this frame.</summary>
		public bool CheckKeyState(int bits)
		{
			return (state_ & bits) != 0;
		}

		public int GetKeypadState()
		{
			return state_;
		}

		/// <summary>Presses and releases the keys in bits: they pulse in the next frame.</summary>
		public void KeyClick(int bits)
		{
			injected_ |= bits;
		}

		/// <summary>Drops key presses not yet taken and this frame's pulses.</summary>
		public void ClearKeyBuffer()
		{
			hostPressed_ = 0;
			injected_ = 0;
			pulse_ = 0;
			repeat_ = 0;
		}

		/// <summary>Keys down now count again only after they have been released.</summary>
		public void DecideKeyState()
		{
			ignore_ = hostHeld_ | state_;
			state_ = 0;
			pulse_ = 0;
			repeat_ = 0;
		}

		/// <summary>Frames between repeats of a held key.</summary>
		public void SetKeyRepeatInterval(int frames)
		{
			repeatInterval_ = frames > 0 ? frames : 1;
		}

		/// <summary>Frames within which two presses make a double press (kept; the game asks for none).</summary>
		public void SetKeyDoubleInterval(int frames)
		{
			doubleInterval_ = frames;
		}

		// ---- soft keys ----

		/// <summary>The labels of the left and right soft keys and the two extra ones (shown from the next frame).</summary>
		public void SetSoftLabel(string left, string right, string extra1, string extra2)
		{
			pendingLabels_[0] = left;
			pendingLabels_[1] = right;
			pendingLabels_[2] = extra1;
			pendingLabels_[3] = extra2;
		}

		/// <summary>Shows the labels last set at once.</summary>
		public void UpdateSoftLabel()
		{
			System.Array.Copy(pendingLabels_, shownLabels_, 4);
		}

		/// <summary>The label on show: 0 left soft key (bit 21), 1 right soft key (bit 22), 2 and 3 the extra ones.</summary>
		public string GetSoftLabel(int index)
		{
			return shownLabels_[index];
		}

		// ---- screen ----

		public void SetBackground(int color)
		{
			background_ = color;
		}

		public void SetDisplayCurrent(IApplication app)
		{
			display_ = app;
		}

		public void SetLinearFilterEnable(bool enable)
		{
			linearFilter_ = enable;
		}

		public bool IsLinearFilterEnable()
		{
			return linearFilter_;
		}

		/// <summary>The touch surface manager attached to the screen: nothing attaches one, so null, which the callers check for.</summary>
		public bririlin.unity.surface.SurfaceManager GetSurfaceManager()
		{
			return null;
		}

		public static void OpenBrowser(string url)
		{
			UnityEngine.Application.OpenURL(url);
		}

		/// <summary>Opens the page of the new version.</summary>
		public static void VersionUp(string url)
		{
			UnityEngine.Application.OpenURL(url);
		}
	}
}
