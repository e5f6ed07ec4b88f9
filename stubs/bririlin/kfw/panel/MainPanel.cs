// Stand-in for the device's text-entry panel (kfw.panel.MainPanel and OnFinishMethod): no keyboard
// here. The host queues the texts the player types (QueueText); Show takes the next one, cut to the
// panel's maximum length, or null when none is queued (the player cancelled).
using System.Collections.Generic;
using bririlin.unity.ui;

namespace kfw.panel
{
	/// <summary>Called with the entered text, or null when the entry was cancelled.</summary>
	public delegate void OnFinishMethod(string text);

	public class MainPanel
	{
		private static readonly Queue<string> typed_ = new Queue<string>();

		private readonly int maxLength_;

		public MainPanel()
		{
			maxLength_ = int.MaxValue;
		}

		/// <summary>
		/// A panel titled label that starts with defaultText and takes at most maxLength characters;
		/// inputMode and hint only change how a real device panel looks.
		/// </summary>
		public MainPanel(string label, string defaultText, int maxLength, int inputMode, string hint)
		{
			maxLength_ = maxLength;
		}

		/// <summary>Host: the text the player types into the next panel.</summary>
		public static void QueueText(string text)
		{
			lock (typed_)
			{
				typed_.Enqueue(text);
			}
		}

		/// <summary>The entered text, or null when the player cancelled.</summary>
		public virtual string Show(Canvas canvas)
		{
			string text;
			lock (typed_)
			{
				if (typed_.Count == 0)
				{
					return null;
				}
				text = typed_.Dequeue();
			}
			return text.Length > maxLength_ ? text.Substring(0, maxLength_) : text;
		}

		/// <summary>Hands the entered text (or null) to onFinish.</summary>
		public virtual void Show(Canvas canvas, OnFinishMethod onFinish)
		{
			onFinish(Show(canvas));
		}
	}
}
