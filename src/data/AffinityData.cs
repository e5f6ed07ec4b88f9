/*
 * Describes one affinity group loaded from a tab-separated line, and maps an area and gender to an
 * affinity id. Each area's female id directly follows its male id, and ids 8 to 10 cover age
 * groups.
 */
using bririlin.unity.util;

namespace data {

	public class AffinityData : BaseData {
		
		////////////////////////////////
		
		public const int ID_EAST_MALE	= 0;
		public const int ID_EAST_FEMALE	= 1;
		
		public const int ID_WEST_MALE	= 2;
		public const int ID_WEST_FEMALE	= 3;

		public const int ID_NORTH_MALE	= 4;
		public const int ID_NORTH_FEMALE	= 5;
		
		public const int ID_SOUTH_MALE	= 6;
		public const int ID_SOUTH_FEMALE	= 7;
		
		public const int ID_AGE_YOUNG	= 8;
		public const int ID_AGE_MIDDLE	= 9;
		public const int ID_AGE_OLD		= 10;
		
		public const int ID_END			= 11;
		
		/// <summary>
		/// Each row pairs the male and female ids of one area, in the order east, west, north,
		/// south.
		/// </summary>
		public static readonly int[][] GENDER_SEPARATE_LIST	= {
			new int[] { ID_EAST_MALE, ID_EAST_FEMALE },
			new int[] { ID_WEST_MALE, ID_WEST_FEMALE },
			new int[] { ID_NORTH_MALE, ID_NORTH_FEMALE },
			new int[] { ID_SOUTH_MALE, ID_SOUTH_FEMALE },
		};

		////////////////////////////////

		public string name_;
		public int area_;
		public int gender_;
		
		////////////////////////////////
		
		public AffinityData(int id, string src) {
			Load(id, src);
		}
		
		public void Load(int id, string src) {
			id_ = id;
			
			int idx = 0;
			// Columns are read as name, area, gender; the id comes from the caller, not the line.
			string[] src_ = StringUtil.Split(src, "\t");
			name_				= src_[idx++];
			area_				= java.lang.JInteger.ParseInt(src_[idx++]);
			gender_				= java.lang.JInteger.ParseInt(src_[idx++]);
		}
		
		/// <summary>
		/// Gender is added to the area's male id, so it is expected to be 0 or 1. For example,
		/// north (2) with gender 1 gives 4+1=5, ID_NORTH_FEMALE. Any area other than east, west or
		/// north falls through to south.
		/// </summary>
		public static int GetAffinity(int area, int gender) {
			
			if(area == AreaData.ID_EAST) {
				return ID_EAST_MALE + gender;
			}
			else if(area == AreaData.ID_WEST) {
				return ID_WEST_MALE + gender;
			}
			else if(area == AreaData.ID_NORTH) {
				return ID_NORTH_MALE + gender;
			}
			return ID_SOUTH_MALE + gender;
		}
	}
}
