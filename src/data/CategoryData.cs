/*
 * Describes one category, parsed from a tab-separated line of name, icon and flags, with its id
 * supplied by the caller. Ids 0 to 8 name the categories, and ID_END equals their count.
 */
using bririlin.unity.util;

namespace data {

	public class CategoryData : BaseData {
		
		////////////////////////////////

		public const int ID_ITEM			= 0;
		public const int ID_SERVICE		= 1;
		public const int ID_BUILD		= 2;
		public const int ID_LOT			= 3;
		public const int ID_FOOD			= 4;
		public const int ID_DRINK		= 5;
		public const int ID_BOOK			= 6;
		public const int ID_SMOKE		= 7;
		public const int ID_DANCER		= 8;
		public const int ID_END			= 9;
		
		////////////////////////////////
		
		public const int FLAG_SALE		= 1;
		
		////////////////////////////////

		public string name_;
		public int icon_;

		////////////////////////////////
		
		public CategoryData(int id, string src) {
			id_ = id;
			Load(src);
		}
		
		public void Load(string src) {
			
			int idx = 0;
			string[] src_ = StringUtil.Split(src, "\t");
			name_ = src_[idx++];
			icon_ = java.lang.JInteger.ParseInt(src_[idx++]);
			flag_ = java.lang.JInteger.ParseInt(src_[idx++]);
		}
	}
}
