// Replacement for the framework's form base (bririlin.unity.form.FormBase): one screen or window on
// the form stack, with the life-cycle hooks the manager calls (Init when pushed, Update while on
// top, Draw, Resume when on top again, Finish when removed), the touch-value hooks and the
// form's soft-key labels (put back on the canvas whenever the form is on top again).
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace bririlin.unity.form
{
	public class FormBase
	{
		private readonly int id_;
		internal string[] labels_;

		public FormBase(int id)
		{
			id_ = id;
		}

		public int GetId()
		{
			return id_;
		}

		public virtual bool Init()
		{
			return true;
		}

		public virtual bool Update()
		{
			return true;
		}

		public virtual void Draw(Graphics g)
		{
		}

		public virtual bool Resume()
		{
			return true;
		}

		public virtual bool Finish()
		{
			return true;
		}

		/// <summary>True for a form that covers the whole screen, so the forms under it are not drawn.</summary>
		public virtual bool CheckMainWindow()
		{
			return true;
		}

		public virtual int GetTouchValue(int type, int index)
		{
			return 0;
		}

		public virtual void SetTouchValue(int type, int value)
		{
		}

		/// <summary>A touch gesture on one of the form's touch areas; true when the form used it.</summary>
		public virtual bool OnTouchEvent(TouchEvent e)
		{
			return false;
		}

		/// <summary>Sets the soft-key labels for this form and shows them on the canvas.</summary>
		public void SetSoftLabel(string left, string right, string extra1, string extra2)
		{
			labels_ = new string[] { left, right, extra1, extra2 };
			Canvas.GetInstance().SetSoftLabel(left, right, extra1, extra2);
		}

		/// <summary>Pushes form on top of this one.</summary>
		public bool Push(FormBase form)
		{
			return Manager().Push(this, form);
		}

		/// <summary>Removes this form from the stack.</summary>
		public bool Pop()
		{
			return Manager().Pop(this);
		}

		private static FormManagerBase Manager()
		{
			return IApplication.GetCurrentApp().GetFormManager();
		}
	}
}
