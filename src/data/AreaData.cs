/*
 * Holds one area's definition, parsed from a tab-separated line, plus its save-game progress:
 * whether it has been found and whether it is marked new. NewGame resets that progress. Serialize
 * and Deserialize write and read it as one byte and then one boolean, so the two must keep the
 * same order.
 */
using bririlin.unity.util;

namespace data {

	public class AreaData : BaseData {
		
		////////////////////////////////
		
		public const int FLAG_INIT		= 1;
		
		public const int STATE_UNFINDED	= 0;
		public const int STATE_FINDED	= 1;
		
		public const int ID_EAST			= 0;
		public const int ID_WEST			= 1;
		public const int ID_NORTH		= 2;
		public const int ID_SOUTH		= 3;
		
		////////////////////////////////
		
		public string name_;
		public int icon_;
		public string explain_;
		public int state_;
		public bool new_;

		////////////////////////////////
		
		public AreaData(string src) {
			Load(src);
		}
		
		public void Load(string src) {
			
			int idx = 0;
			string[] src_ = StringUtil.Split(src, "\t");
			// Unlike the other data types here, the id is read from the first column of the line.
			id_					= java.lang.JInteger.ParseInt(src_[idx++]);
			name_				= src_[idx++];
			icon_				= java.lang.JInteger.ParseInt(src_[idx++]);
			explain_			= src_[idx++];
			flag_				= java.lang.JInteger.ParseInt(src_[idx++]);
		}
		
		public void NewGame() {
			new_ = false;
			ChangeState(STATE_UNFINDED);
			
			// Areas with FLAG_INIT set start a new game already found.
			if(Check(FLAG_INIT)) {
				ChangeState(STATE_FINDED);
			}
		}
		
		//// 持続化
		
		public void Deserialize(java.io.InputStream stream) {
			state_				= StreamUtil.ReadByte(stream);
			new_				= StreamUtil.ReadBoolean(stream);
		}
		
		public void Serialize(java.io.OutputStream os) {
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, new_);
		}
		
		//// 状態変化
		
		public void ChangeState(int state) {
			state_ = state;
		}
	}
}
