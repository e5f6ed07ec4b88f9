/*
 * Records one effect on a touched component: the constructor sets its view, kind, position,
 * direction and component, while vx_ and arg_ start at 0 and null.
 */
using bririlin.unity.surface;

namespace surface
{
	// タッチした部品に付ける演出
	public class TouchEffect
	{
		public GameView view_;
		public int type_;
		public int x_;
		public int y_;
		public int dir_;
		public TouchComponent component_;
		public int vx_;
		public object arg_;

		public TouchEffect(GameView view, int type, int x, int y, int dir, TouchComponent component)
		{
			view_ = view;
			type_ = type;
			x_ = x;
			y_ = y;
			dir_ = dir;
			component_ = component;
		}
	}
}
