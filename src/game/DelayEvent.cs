/*
 * Holds one pending event as an event id, processed line count, wait interval, hour, related ride
 * character and string and int arguments, and saves or restores them in one fixed field order.
 */
using UnityEngine;

using java.io;
using java.lang;

using bririlin.unity.util;

namespace game {
	public class DelayEvent {
	
		public int delayId_;			// 実行するイベントを格納
		public int line_;				// 処理済みの行数
		public int wait_;				// 処理間隔
		public int hour_;				// 実行する時間
		public int rideChara_;			// これに関連する乗り物キャラ
		public string args_;			// 引数格納
		public int[] argi_;				// 引数格納(int)
	
		// コンストラクタ
		public DelayEvent() {
			delayId_ = -1;
			line_ = 0;
			wait_ = 0;
			hour_ = -1;
			rideChara_ = -1;
			args_ = string.Empty;
		}
	
		public DelayEvent(int delayId, int line, int wait, int hour, int rideChara, string args, int[] argi) {
			delayId_ = delayId;
			line_ = line;
			wait_ = wait;
			hour_ = hour;
			rideChara_ = rideChara;
			args_ = args;
			// The int arguments are copied, so later changes to the caller's array do not reach
			// this event. A null array stays null.
			argi_ = null;
			if (argi != null) {
				argi_ = new int[argi.Length];
				JSystem.Arraycopy(argi, 0, argi_, 0, argi_.Length);
			}
		}
	
		// セーブ
		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, delayId_);
			StreamUtil.WriteInt(os, line_);
			StreamUtil.WriteInt(os, wait_);
			StreamUtil.WriteInt(os, hour_);
			StreamUtil.WriteInt(os, rideChara_);
			// A null string is saved as empty, and a null argi_ is saved as count 0.
			StreamUtil.WriteString(os, (args_ == null?string.Empty:args_));
			if (argi_ == null) {
				StreamUtil.WriteInt(os, 0);
			} else {
				StreamUtil.WriteInt(os, argi_.Length);
				for (int i = 0; i < argi_.Length; i++) {
					StreamUtil.WriteInt(os, argi_[i]);
				}
			}
		}
	
		public void Deserialize(InputStream stream) {
			delayId_ = StreamUtil.ReadInt(stream);
			line_ = StreamUtil.ReadInt(stream);
			wait_ = StreamUtil.ReadInt(stream);
			hour_ = StreamUtil.ReadInt(stream);
			rideChara_ = StreamUtil.ReadInt(stream);
			args_ = StreamUtil.ReadString(stream);
			// Always creates an array, so an argi_ that was null when saved comes back as a
			// zero-length array.
			argi_ = new int[StreamUtil.ReadInt(stream)];
			for (int i = 0; i < argi_.Length; i++) {
				argi_[i] = StreamUtil.ReadInt(stream);
			}
		}
	}
}
