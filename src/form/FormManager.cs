/*
 * Supplies one lazily created form manager; its OnDraw is declared new rather than override, so it
 * empties GameView's touch list only when called through a FormManager reference.
 */
using bririlin.unity.form;
using surface;

namespace form
{
	// フォームの積み重ね
	public class FormManager : FormManagerBase
	{
		private static FormManager instance_;

		public static FormManager GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new FormManager();
			}
			return instance_;
		}

		/// <summary>
		/// フォームはタッチ部品を描画のたびに登録し直すので、描画の前に前のフレームの部品を消す。
		/// </summary>
		public new void OnDraw()
		{
			GameView.GetInstance().ClearTouchComponent();
			base.OnDraw();
		}
	}
}
