// Stand-in for the platform's message box (bririlin.unity.ui): Show prints the title and text to
// standard error and returns.
using System;

namespace bririlin.unity.ui
{
	public class Dialog
	{
		private string title_;
		private string text_ = "";

		public Dialog(int type, string title)
		{
			title_ = title;
		}

		public void SetText(string text)
		{
			text_ = text;
		}

		public void Show()
		{
			Console.Error.WriteLine("[" + title_ + "] " + text_);
		}
	}
}
