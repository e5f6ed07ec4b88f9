/*
 * Keeps one shared list of touch effects, created on the first GetInstance call; Add appends an
 * effect and RemoveSurface drops those tied to a given view.
 */
using java.util;

namespace surface
{
	// 演出の一覧
	public class TouchEffectManager
	{
		private static TouchEffectManager instance_;
		private Vector effects_ = new Vector();

		public static TouchEffectManager GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new TouchEffectManager();
			}
			return instance_;
		}

		public void Add(TouchEffect effect)
		{
			effects_.AddElement(effect);
		}

		// 画面に付いた演出をすべて消す
		public void RemoveSurface(GameView view)
		{
			// Counting down keeps the indexes still to visit valid after each removal shifts later
			// elements left.
			for (int i = effects_.Size() - 1; i >= 0; i--)
			{
				if (((TouchEffect)effects_.ElementAt(i)).view_ == view)
				{
					effects_.RemoveElementAt(i);
				}
			}
		}
	}
}
