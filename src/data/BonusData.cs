/*
 * Describes one bonus, parsed from a tab-separated line, together with its found state and new
 * marker, which are saved and restored. A bonus is a location, combination or event type. Event
 * bonuses run their eventExec_ script through AppData whenever ChangeState marks them found,
 * including during NewGame. The UI helpers build localized labels for the facility a bonus refers
 * to and for its effect range.
 */
using main;
using bririlin.unity.util;
using form;

namespace data {

	public class BonusData : BaseData {
		
		////////////////////////////////
		
		public const int FLAG_MUTUAL	= 1 << 0;
		public const int FLAG_INIT	= 1 << 1;
		
		public const int TYPE_LOCATION		= 0;
		public const int TYPE_COMBINATION	= 1;
		public const int TYPE_EVENT			= 2;
		
		public const int PLACE_NONE		= -1;

		public const int PLACE_INDOOR	= 0;
		public const int PLACE_OUTDOOR	= 1;
		public const int PLACE_ROOF		= 2;
		public const int PLACE_NOT_ROOF	= 3;
		public const int PLACE_VALCONY	= 4;
		public const int PLACE_SEA_SIDE	= 5;
		
		public const int SPEC_CHARGE		= 0;
		public const int SPEC_QUALITY	= 1;
		public const int SPEC_ATTRACTION	= 2;
		
		public const int STATE_UNFINDED	= 0;
		public const int STATE_FINDED	= 1;
		
		////////////////////////////////

		public string name_;
		public int type_;
		public int[] facilities_;
		public int locationGroup_;
		public int[] place_;
		public int[] deck_;
		public int[][] aroundFacility_;
		public int[] speck_;
		public int[] affinity_;
		public int[][] eventTerm_;
		public int[][] eventExec_;
		public string explain_;
		public int state_;
		public bool new_;

		////////////////////////////////
		
		public BonusData(int id, string src) {
			id_ = id;
			Load(src);
		}
		
		public void Load(string src) {
			
			int idx = 0;
			// The columns must appear in exactly the order the fields are read; a missing column
			// throws on the index.
			string[] src_ = StringUtil.Split(src, "\t");
			name_				= src_[idx++];
			type_				= java.lang.JInteger.ParseInt(src_[idx++]);
			facilities_			= AppData.GetIntArray(src_[idx++]);
			locationGroup_		= java.lang.JInteger.ParseInt(src_[idx++]);
			place_				= AppData.GetIntArray(src_[idx++]);
			deck_				= AppData.GetIntArray(src_[idx++]);
			aroundFacility_		= AppData.GetInt2Array(src_[idx++]);
			speck_				= AppData.GetIntArray(src_[idx++]);
			affinity_			= AppData.GetIntArray(src_[idx++]);
			eventTerm_			= EventData.ReadScript(src_[idx++]);
			eventExec_			= EventData.ReadScript(src_[idx++]);
			explain_			= src_[idx++];
			flag_				= java.lang.JInteger.ParseInt(src_[idx++]);
		}
		
		public void NewGame() {
			new_ = false;
			ChangeState(STATE_UNFINDED);
			
			if(Check(FLAG_INIT)) {
				ChangeState(STATE_FINDED);
				new_ = false;
			}
		}
		
		//// 持続化
		
		public void Deserialize(java.io.InputStream stream) {
			// Reads in the order Serialize writes: the state as one byte, then the new marker. The
			// state is assigned directly instead of through ChangeState, so loading does not rerun
			// event scripts.
			state_				= StreamUtil.ReadByte(stream);
			new_				= StreamUtil.ReadBoolean(stream);
		}
		
		public void Serialize(java.io.OutputStream os) {
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, new_);
		}
		
		//// UI
		
		public string GetFacilityName() {
			AppData data = AppData.GetInstance();
			
			// With exactly one facility, that chip model's name is used. Otherwise ids 21 and 22
			// get fixed group labels, and any other bonus gets the cabin label.
			if(facilities_.Length == 1) {
				return data.chipModels_[facilities_[0]].name_;
			}
			
			// 旅行のしおり属性テーブル
			if(id_ == 21) return MyFormBase.LT("ｸﾞﾙｰﾌﾟA");
			if(id_ == 22) return MyFormBase.LT("ｸﾞﾙｰﾌﾟB");
			
			return MyFormBase.LT("船室");
		}
		
		public string GetEffectRange() {
			
			// The effect is mutual when FLAG_MUTUAL is set, or for a combination bonus whose
			// single facility is also its single surrounding facility, e.g. facilities_ {5} with
			// aroundFacility_ {{5}}.
			if(Check(FLAG_MUTUAL)
				||
				(type_ == TYPE_COMBINATION
				&& facilities_.Length == 1
				&& aroundFacility_.Length == 1
				&& facilities_[0] == aroundFacility_[0][0])) {
				return MyFormBase.LT("お互いに");
			}
			
			return MyFormBase.LT("<0>側の", GetFacilityName());
		}
		
		//// 状態変化
		
		public void ChangeState(int state) {
			state_ = state;
			
			// イベントは発見後にも再実行できる
			if(type_ == TYPE_EVENT && state == STATE_FINDED) {
				AppData appData_ = AppData.GetInstance();
				appData_.ExecuteScript(eventExec_, true);
			}
		}
	}
}
