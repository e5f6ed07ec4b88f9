// Replacement for the framework's form stack (bririlin.unity.form.FormManagerBase). Execute updates
// the top form only; OnDraw draws from the topmost form that covers the screen up to the top. A
// pushed form's Init runs at once; a removed form's Finish runs, and when the top changes, the new
// top resumes and its soft-key labels come back. When a frame's update leaves the stack empty, the
// application terminates. The frame rate is measured over the updates of the last second.
using System.Collections.Generic;
using bririlin.unity.ui;

namespace bririlin.unity.form
{
	public class FormManagerBase
	{
		private readonly List<FormBase> forms_ = new List<FormBase>();
		private FormBase current_;
		private int targetFps_ = 20;
		private readonly Queue<long> frameTimes_ = new Queue<long>();

		public int GetFormsNum()
		{
			return forms_.Count;
		}

		/// <summary>The form at index i, 0 being the bottom.</summary>
		public FormBase GetForm(int i)
		{
			return forms_[i];
		}

		public FormBase GetTopForm()
		{
			return forms_.Count == 0 ? null : forms_[forms_.Count - 1];
		}

		/// <summary>The form being updated, or the one whose Init runs (a window it opens goes above it), else the top form.</summary>
		public FormBase GetCurrentForm()
		{
			return current_ != null && forms_.Contains(current_) ? current_ : GetTopForm();
		}

		/// <summary>Pushes form on top of the stack.</summary>
		public bool Push(FormBase form)
		{
			return Push(null, form);
		}

		/// <summary>Pushes form just above parent (on top when parent is not on the stack).</summary>
		public bool Push(FormBase parent, FormBase form)
		{
			int index = parent == null ? -1 : forms_.IndexOf(parent);
			forms_.Insert(index < 0 ? forms_.Count : index + 1, form);
			FormBase current = current_;
			current_ = form;
			try
			{
				return form.Init();
			}
			finally
			{
				current_ = current;
			}
		}

		/// <summary>Removes the top form.</summary>
		public bool Pop()
		{
			return forms_.Count != 0 && Pop(GetTopForm());
		}

		/// <summary>Removes form (its Finish runs); the form now on top resumes.</summary>
		public bool Pop(FormBase form)
		{
			FormBase top = GetTopForm();
			if (!forms_.Remove(form))
			{
				return false;
			}
			form.Finish();
			ResumeIfNewTop(top);
			return true;
		}

		/// <summary>Removes every form, top first.</summary>
		public bool RemoveAllForms()
		{
			while (forms_.Count != 0)
			{
				FormBase top = GetTopForm();
				forms_.RemoveAt(forms_.Count - 1);
				top.Finish();
			}
			return true;
		}

		/// <summary>
		/// Makes form the screen: when it is on the stack, the forms above it are removed and it
		/// resumes; otherwise every form is removed and form is pushed (its Init runs). The game
		/// always passes false for the flag.
		/// </summary>
		public bool ChangeCurrentForm(FormBase form, bool flag)
		{
			if (forms_.Contains(form))
			{
				FormBase top = GetTopForm();
				while (GetTopForm() != form)
				{
					FormBase above = GetTopForm();
					forms_.RemoveAt(forms_.Count - 1);
					above.Finish();
				}
				ResumeIfNewTop(top);
				return true;
			}
			RemoveAllForms();
			return Push(form);
		}

		/// <summary>Moves form to the top of the stack.</summary>
		public void MoveToTop(FormBase form)
		{
			FormBase top = GetTopForm();
			if (forms_.Remove(form))
			{
				forms_.Add(form);
				ResumeIfNewTop(top);
			}
		}

		/// <summary>Moves form to the bottom of the stack.</summary>
		public void MoveToDown(FormBase form)
		{
			FormBase top = GetTopForm();
			if (forms_.Remove(form))
			{
				forms_.Insert(0, form);
				ResumeIfNewTop(top);
			}
		}

		private void ResumeIfNewTop(FormBase oldTop)
		{
			FormBase top = GetTopForm();
			if (top == null || top == oldTop)
			{
				return;
			}
			if (top.labels_ != null)
			{
				Canvas.GetInstance().SetSoftLabel(top.labels_[0], top.labels_[1], top.labels_[2], top.labels_[3]);
			}
			top.Resume();
		}

		/// <summary>One update: the top form's Update. An emptied stack ends the application.</summary>
		public void Execute()
		{
			long now = System.Diagnostics.Stopwatch.GetTimestamp();
			frameTimes_.Enqueue(now);
			while (now - frameTimes_.Peek() > System.Diagnostics.Stopwatch.Frequency)
			{
				frameTimes_.Dequeue();
			}
			FormBase top = GetTopForm();
			if (top != null)
			{
				current_ = top;
				try
				{
					top.Update();
				}
				finally
				{
					current_ = null;
				}
			}
			if (forms_.Count == 0)
			{
				IApplication.GetCurrentApp().Terminate();
			}
		}

		/// <summary>Draws the forms bottom to top, from the topmost one that covers the screen.</summary>
		public void OnDraw()
		{
			int first = forms_.Count - 1;
			while (first > 0 && !forms_[first].CheckMainWindow())
			{
				first--;
			}
			for (int i = System.Math.Max(first, 0); i < forms_.Count; i++)
			{
				forms_[i].Draw(new Graphics());
			}
		}

		/// <summary>
		/// Asks for the whole screen to be drawn again. OnDraw draws every visible form each frame
		/// here, so the next frame already does it.
		/// </summary>
		public void DrawAllForms()
		{
		}

		public void SetTargetFps(int fps)
		{
			targetFps_ = fps;
		}

		public int GetTargetFps()
		{
			return targetFps_;
		}

		/// <summary>Updates run in the last second.</summary>
		public int GetFps()
		{
			return frameTimes_.Count;
		}

		/// <summary>True while the application is in the background.</summary>
		public bool IsPause()
		{
			IApplication app = IApplication.GetCurrentApp();
			return app != null && !app.Focus();
		}
	}
}
