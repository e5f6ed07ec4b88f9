// The example host: it plays the engine's part and no more. It sets the application paths,
// creates main.Main, starts it, and then runs frames: pending input, update and draw, coroutines,
// the frame's end. Commands (one a line) drive it; the screen print is the text the last frame drew.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using bririlin.unity.ui;

namespace example
{
	public class Host
	{
		static readonly Dictionary<string, int> KEYS = new Dictionary<string, int> {
			{ "left", 16 }, { "up", 17 }, { "right", 18 }, { "down", 19 }, { "ok", 20 }, { "soft1", 21 }, { "soft2", 22 },
		};

		readonly TextWriter out_;
		main.Main app_;
		int urlsSeen_;
		bool closed_;

		public Host(string saveDir, TextWriter output)
		{
			out_ = output;
			UnityEngine.Application.persistentDataPath = saveDir;
			UnityEngine.Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			Directory.CreateDirectory(saveDir);
		}

		public bool Ended => app_ != null && (closed_ || app_.IsTerminated());

		public void Start()
		{
			app_ = new main.Main();
			app_.AppStart();
		}

		/// <summary>One frame: update and draw, coroutines, sound clock, then the frame's strings are kept.</summary>
		public void Frame()
		{
			if (Ended) return;
			app_.AppFrame();
			UnityEngine.MonoBehaviour.StepCoroutines();
			SoundPlayer.Tick();
			Graphics.NewFrame();
			var urls = UnityEngine.Application.openedUrls;
			for (; urlsSeen_ < urls.Count; urlsSeen_++) out_.WriteLine("url: " + urls[urlsSeen_]);
		}

		public void Wait(int frames)
		{
			for (int i = 0; i < frames && !Ended; i++) Frame();
		}

		public List<(string text, int x, int y)> Screen() => Graphics.GetFrameStrings();

		public bool OnScreen(string text) => Screen().Any(s => s.text != null && s.text.Contains(text));

		/// <summary>Runs frames until text is on the screen; false when it never shows within max frames.</summary>
		public bool Until(string text, int max)
		{
			for (int i = 0; i < max && !Ended; i++)
			{
				Frame();
				if (OnScreen(text)) return true;
			}
			return OnScreen(text);
		}

		/// <summary>Presses a key for one frame, then releases it for one frame.</summary>
		public void Key(string name)
		{
			int bit = KEYS.TryGetValue(name, out int b) ? b : int.Parse(name);
			Canvas.GetInstance().PressKey(1 << bit);
			Frame();
			Canvas.GetInstance().ReleaseKey(1 << bit);
			Frame();
		}

		public void Tap(int x, int y)
		{
			surface.GameView view = surface.GameView.GetInstance();
			view.OnHostTouch(surface.GameView.TOUCH_DOWN, x, y, 0);
			Frame();
			view.OnHostTouch(surface.GameView.TOUCH_UP, x, y, 0);
			Frame();
		}

		public void Drag(int x1, int y1, int x2, int y2)
		{
			surface.GameView view = surface.GameView.GetInstance();
			view.OnHostTouch(surface.GameView.TOUCH_DOWN, x1, y1, 0);
			Frame();
			for (int i = 1; i <= 4; i++)
			{
				view.OnHostTouch(surface.GameView.TOUCH_MOVE, x1 + (x2 - x1) * i / 4, y1 + (y2 - y1) * i / 4, 0);
				Frame();
			}
			view.OnHostTouch(surface.GameView.TOUCH_UP, x2, y2, 0);
			Frame();
		}

		public void PrintScreen()
		{
			Canvas canvas = Canvas.GetInstance();
			out_.WriteLine("--- screen [soft1: " + canvas.GetSoftLabel(0) + "] [soft2: " + canvas.GetSoftLabel(1) + "]");
			foreach (var s in Screen()) out_.WriteLine(s.x + "," + s.y + " " + s.text);
			out_.WriteLine("---");
		}

		/// <summary>Runs one command line; false when an until failed.</summary>
		public bool Run(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return true;
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp);
			string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			int[] n = cmd == "type" ? null : arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(a => int.TryParse(a, out int v) ? v : 0).ToArray();
			switch (cmd)
			{
				case "wait": Wait(n[0]); break;
				case "until":
					int last = arg.LastIndexOf(' ');
					int max = 1000;
					if (last > 0 && int.TryParse(arg.Substring(last + 1), out int m)) { max = m; arg = arg.Substring(0, last); }
					if (!Until(arg, max)) { out_.WriteLine("until failed: " + arg); return false; }
					break;
				case "key": Key(arg); break;
				case "tap": Tap(n[0], n[1]); break;
				case "drag": Drag(n[0], n[1], n[2], n[3]); break;
				case "type": kfw.panel.MainPanel.QueueText(arg); break;
				case "screen": PrintScreen(); break;
				case "quit": app_.AppDestroy(); closed_ = true; return true;
				default: throw new ArgumentException("unknown command: " + cmd);
			}
			return true;
		}
	}
}
